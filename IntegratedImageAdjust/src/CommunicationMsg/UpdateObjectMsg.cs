/*
 * Carries object edits between the WPF side and a 3D view through ShareMemoryManager, in both
 * directions. Each *Wpf method checks its arguments, packs them into a positional payload and
 * calls CallRemoteMethod under this class's name and its own method name, then turns any reply
 * into a bool, raw object or handle for an optional callback. Each *Unity method checks an
 * incoming payload's exact shape, writes the values into objects from MasterDataManager.Default
 * and rebroadcasts them through WeakReferenceMessenger.Default, returning whether the shape was
 * accepted. UpdateStageWpf clamps oversized structures and outlines and pushes them through the
 * batch *Wpf methods before it sends the stage. The class holds no fields.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Model;
using LorviZa.ShareMemoryLib;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Scene;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using static IIAController.Controller.MasterDataManager;

namespace LorviZa.CommunicationMsg
{
    /// <summary>
    /// UpdateObjectキューWpf側CALLBACK
    /// </summary>
    public class UpdateObjectMsg
    {
        /// <summary>
        /// Registers this instance with the shared-memory manager so the 3D view can reach the
        /// *Unity methods below by name. The manager may also route replies to the *Wpf calls
        /// through it. Create it once; the registration is never undone here.
        /// </summary>
        public UpdateObjectMsg()
        {
            // Every instance makes this call. Every instance also reports the same GetType().Name
            // in its remote calls, so the key used by the methods below does not tell one instance
            // from another.
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(this);
        }

        #region CallBackWPF

        /// <summary>
        /// stage, device: center cartesian
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="iIAVector3"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_CenterWpf(string objId, IIAVector3 iIAVector3, Action<bool> callBack = null)
        {
            // Only objId is checked here; the vector is sent as given. A null or empty id reports
            // false to the callback at once, before any remote call, so in that case the callback
            // runs inside this method and not from the reply handler.
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }

            // The single-object overload wraps its id and vector in one-element arrays. Both
            // overloads share one method name, so the 3D view always gets the same payload shape:
            // [string[], IIAVector3[]].
            object[] parms = [new string[] { objId }, new IIAVector3[] { iIAVector3 }];

            // The remote call is keyed by the class name and the name of the calling method, both
            // taken by reflection. Renaming this class or any *Wpf method changes what the 3D view
            // receives. NoInlining keeps GetCurrentMethod reporting this method and not a caller
            // it was inlined into.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   // The callback fires only when the 3D view returns a non-null result, and that
                   // result must be a boxed bool. A null reply leaves the caller waiting, with no
                   // false.
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       // callBack is optional. With none given, the reply is still unboxed,
                       // because the cast comes before the null-conditional call, and the value is
                       // then dropped.
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// stage, device: center cartesian
        /// </summary>
        /// <param name="objIds"></param>
        /// <param name="iIAVector3s"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_CenterWpf(string[] objIds, IIAVector3[] iIAVector3s, Action<bool> callBack = null)
        {
            // All four conditions must hold: ids non-null and non-empty, vectors non-null, and
            // both arrays the same length. Two ids with three vectors, or zero ids with zero
            // vectors, report false and send nothing. Two ids with two vectors go out as a single
            // remote call covering both objects.
            if (objIds == null || objIds.Length == 0 || iIAVector3s == null || iIAVector3s.Length != objIds.Length)
            {
                callBack?.Invoke(false);
                return;
            }

            // The caller's arrays go into the payload by reference; this method makes no copy of
            // them. Declaring the local as object rather than object[] does not change the value
            // that is passed on.
            object parms = new object[] { objIds, iIAVector3s };

            // GetType().Name is the runtime type's name, so an instance of a subclass would send
            // that subclass's name here instead of UpdateObjectMsg. Both center overloads report
            // UpdateConfigInfo_CenterWpf as the method name.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       // The callback gets whatever bool the remote side reports. This method
                       // gives true or false no meaning of its own beyond the early false for
                       // rejected input.
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// this command used by multi device(iosys, display, spk etc) 同时指定中心位置与旋转
        /// </summary>
        /// <param name="objIds"></param>
        /// <param name="iIAVector3s"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_CenterRotationWpf(string[] objIds, IIAVector3[] iIAVector3s, IIAVector3[] iIAVectorRot, Action<bool> callBack = null)
        {
            // Ids, centers and rotations must be parallel arrays of equal length. Empty input
            // returns false without a remote call.
            if (objIds == null || objIds.Length == 0 || iIAVector3s == null || iIAVector3s.Length != objIds.Length || iIAVectorRot.Length != objIds.Length)
            {
                callBack?.Invoke(false);
                return;
            }

            // Three parallel arrays in the order ids, centers, rotations. This is the same order
            // that UpdateConfigInfo_CenterAndRotationUnity accepts as its incoming payload.
            object parms = new object[] { objIds, iIAVector3s, iIAVectorRot };

            // Reported under the name UpdateConfigInfo_CenterRotationWpf. That name has only this
            // one overload, so the name alone fixes the three-array layout.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// Select Device-CenteredRotation INFO
        /// </summary>
        /// <param name="objIds"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectConfigInfo_CenterRotationWpf(string[] objIds, Action<object> callBack = null)
        {
            // Null and Length check
            if (objIds == null || objIds.Length == 0)
            {
                // Empty input reports null to the callback, so callers must treat null as "nothing
                // selected".
                callBack?.Invoke(null);
                return;
            }

            // The id array itself is the payload, not wrapped in an outer array. Whatever the 3D
            // view returns is passed to the callback, including null.
            object parms = objIds;

            // Reported as SelectConfigInfo_CenterRotationWpf. This code does not fix the reply's
            // type, so the callback takes a plain object and the caller has to cast it.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   // The empty-input path and a null reply both end in null here, so a caller
                   // cannot tell them apart from the callback value alone.
                   callBack?.Invoke(objs);
               }
            );
        }

        /// <summary>
        /// stage, device: rotation
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="iIAVector3"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_RotationWpf(string objId, IIAVector3 iIAVector3, Action<bool> callBack = null)
        {
            // Only the id is checked; the rotation vector is sent as given. A null or empty id
            // reports false without a remote call.
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }

            // Same [string[], IIAVector3[]] layout as the center update; only the method name
            // taken below marks it as a rotation. UpdateConfigInfo_RotationUnity accepts three
            // arrays instead, so the outgoing and incoming rotation payloads have different shapes
            // and are not interchangeable.
            object[] parms = [new string[] { objId }, new IIAVector3[] { iIAVector3 }];

            // Both rotation overloads report UpdateConfigInfo_RotationWpf here, and the single
            // overload's one-element arrays match the batch layout.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// stage, device: rotation
        /// </summary>
        /// <param name="objIds"></param>
        /// <param name="iIAVector3s"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_RotationWpf(string[] objIds, IIAVector3[] iIAVector3s, Action<bool> callBack = null)
        {
            // Same four checks as the batch center update. For example, three ids with three
            // rotations go out as one call, while three ids with two rotations report false and
            // nothing is sent.
            if (objIds == null || objIds.Length == 0 || iIAVector3s == null || iIAVector3s.Length != objIds.Length)
            {
                callBack?.Invoke(false);
                return;
            }

            // The caller's id and rotation arrays go in by reference, with no copy made here.
            object parms = new object[] { objIds, iIAVector3s };

            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// stage, device, contents(3d model, video image): scale
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="iIAVector3"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_ScaleWpf(string objId, IIAVector3 iIAVector3, Action<bool> callBack = null)
        {
            // Only the id is checked; the scale vector is sent as given. A null or empty id
            // reports false without a remote call.
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }

            // Same two-array layout as the center and rotation updates.
            // UpdateConfigInfo_ScaleUnity accepts exactly this [string[], IIAVector3[]] shape as
            // its incoming payload.
            object[] parms = [new string[] { objId }, new IIAVector3[] { iIAVector3 }];

            // Both scale overloads report UpdateConfigInfo_ScaleWpf as the method name.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// stage, device, contents(3d model, video image): scale
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="iIAVectors"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_ScaleWpf(string[] objIds, IIAVector3[] iIAVector3s, Action<bool> callBack = null)
        {
            // Same four checks as the other batch updates. UpdateStageWpf calls this overload with
            // its clamped scales. It fills its two lists in pairs and skips the call when they are
            // empty, so its calls always pass these checks.
            if (objIds == null || objIds.Length == 0 || iIAVector3s == null || iIAVector3s.Length != objIds.Length)
            {
                callBack?.Invoke(false);
                return;
            }

            // The payload holds the caller's id and scale arrays by reference.
            object parms = new object[] { objIds, iIAVector3s };

            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// contents(3d model, video image): circle
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="iIAVectors"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_CircleWpf(string objId, ContentsOutlineSimObject contentsOutlineSimObject, Action<bool> callBack = null)
        {
            // Only objId is checked here. A null or empty id reports false without a remote call.
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }

            // Sends the three circle values as separate one-element float arrays, matching the
            // batch overload's layout.
            object[] parms = [new string[] { objId }, new float[] { contentsOutlineSimObject.Sim_Transform_CircleHeight }, new float[] { contentsOutlineSimObject.Sim_Transform_CircleRadius }, new float[] { contentsOutlineSimObject.Sim_Transform_CircleAngle }];

            // Both circle overloads report UpdateConfigInfo_CircleWpf, so a single call and a
            // one-element batch reach the remote side in the same form.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// contents(3d model, video image): circle
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="iIAVectors"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_CircleWpf(string[] objIds, ContentsOutlineSimObject[] contentsOutlineSimObjects, Action<bool> callBack = null)
        {
            // Null, length mismatch and empty input each report false without contacting the 3D
            // view.
            if (objIds == null || contentsOutlineSimObjects == null)
            {
                callBack?.Invoke(false);
                return;
            }

            if (objIds.Length != contentsOutlineSimObjects.Length)
            {
                callBack?.Invoke(false);
                return;
            }

            // This test comes after the length test, so zero ids with zero outlines reach it and
            // are rejected here. For example, ids [a] with no outlines stop at the length test,
            // and empty arrays on both sides stop here.
            if (objIds.Length == 0)
            {
                callBack?.Invoke(false);
                return;
            }

            // Payload order is ids, heights, radii, angles. This order must stay in step with
            // UpdateConfigInfo_CircleUnity, which reads the arrays in these positions.
            object[] parms = new object[4];
            parms[0] = objIds;

            // x, y and z hold heights, radii and angles, index-aligned with objIds. For example,
            // two outlines with heights 1.5 and 2, radii 3 and 4 and angles 90 and 180 give x =
            // [1.5, 2], y = [3, 4] and z = [90, 180].
            float[] x = new float[contentsOutlineSimObjects.Length];
            float[] y = new float[contentsOutlineSimObjects.Length];
            float[] z = new float[contentsOutlineSimObjects.Length];

            // Only the three circle values of each outline are read. No other field of the
            // outlines is sent by this overload.
            for (int i = 0; i < contentsOutlineSimObjects.Length; i++)
            {
                x[i] = contentsOutlineSimObjects[i].Sim_Transform_CircleHeight;
                y[i] = contentsOutlineSimObjects[i].Sim_Transform_CircleRadius;
                z[i] = contentsOutlineSimObjects[i].Sim_Transform_CircleAngle;
            }

            parms[1] = x;
            parms[2] = y;
            parms[3] = z;

            // UpdateStageWpf calls this overload with the circle outlines it clamped in place, so
            // the values read above are the clamped ones.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// contents(3d model, video image): inner outer
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="contentsOutlineSimObject"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_InnerOuterWpf(string objId, ContentsOutlineSimObject contentsOutlineSimObject, Action<bool> callBack = null)
        {
            // Only objId is checked; a null or empty id reports false without a remote call. This
            // update has only a single-id form.
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }

            // Only the inner/outer flag is sent. Other outline fields stay as they are on the 3D
            // side.
            object[] parms = [new string[] { objId }, new bool[] { contentsOutlineSimObject.Sim_Transform_IsInnerOrOuter }];

            // Reported as UpdateConfigInfo_InnerOuterWpf with payload [string[], bool[]], holding
            // one flag for the one id.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// contents(3d model, video image): flatcircle
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="iIAVectors"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_FlatCircleWpf(string objId, ContentsOutlineSimObject contentsOutlineSimObject, Action<bool> callBack = null)
        {
            // Only objId is checked; a null or empty id reports false without a remote call.
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }

            // Sends the whole outline object, unlike the circle update, which sends only three
            // floats.
            object[] parms = [new string[] { objId }, new ContentsOutlineSimObject[] { contentsOutlineSimObject }];

            // Reported as UpdateConfigInfo_FlatCircleWpf. The batch overload sends the same
            // [string[], ContentsOutlineSimObject[]] layout with more elements.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// contents(3d model, video image): flatcircle
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="iIAVectors"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_FlatCircleWpf(string[] objId, ContentsOutlineSimObject[] contentsOutlineSimObjects, Action<bool> callBack = null)
        {
            // Rejects empty input as well as mismatched lengths.
            if (objId == null || objId.Length == 0 || contentsOutlineSimObjects == null || contentsOutlineSimObjects.Length == 0)
            {
                callBack?.Invoke(false);
                return;
            }

            // For example, two ids with two outlines pass both checks. Two ids with one outline
            // pass the first test and stop here.
            if (objId.Length != contentsOutlineSimObjects.Length)
            {
                callBack?.Invoke(false);
                return;
            }

            // The outline objects go into the payload whole and by reference. UpdateStageWpf sends
            // its queued flat-circle outlines through this overload.
            object parms = new object[] { objId, contentsOutlineSimObjects };

            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// stage, device: center cartesian
        /// </summary>
        ///<param name="parms">string[], IIAVector3[]</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateConfigInfo_CenterUnity(object parms)
        {
            // Returns true only for an object[] of exactly two elements, a string[] and an
            // IIAVector3[], with at least one id and equal lengths. For example, [[a, b], [v1,
            // v2]] is accepted, but [[a], [v1, v2]] or a three-element array returns false; then
            // no object is changed and no message is sent.
            if (parms != null && parms is object[] arrParms)
            {
                if (arrParms.Length == 2 && arrParms[0] is string[] strObjIds && arrParms[1] is IIAVector3[] iIAVector3s)
                {
                    if (strObjIds.Length >= 1 && strObjIds.Length == iIAVector3s.Length)
                    {
                        // Ids with no object are skipped. The whole payload is still broadcast,
                        // and true is returned.
                        for (int i = 0; i < strObjIds.Count(); i++)
                        {
                            string id = strObjIds[i];
                            // The explicit cast needs GetObject to return either null or a
                            // GeneralObject for each id. An object of another type raises
                            // InvalidCastException, which leaves the method before the message is
                            // sent.
                            GeneralObject? gen = (GeneralObject?)MasterDataManager.Default.GetObject(id);
                            if (gen != null)
                            {
                                // Set ConfigInfo Value
                                IIAVector3 iIAVector3 = new IIAVector3(iIAVector3s[i].X, iIAVector3s[i].Y, iIAVector3s[i].Z);
                                // Center is replaced with a vector built from the received X, Y
                                // and Z. If an id appears twice, the later index wins, because the
                                // loop runs in id order and each write overwrites the one before.
                                gen.ConfigInfo.Center = iIAVector3;
                            }
                        }
                        // Listeners receive the original array [string[], IIAVector3[]] as an
                        // object, not a typed message.
                        WeakReferenceMessenger.Default.Send<object, string>(arrParms, MessageToken.DeviceUpdateConfigInfoCenter);
                        // The message goes out once per call and only after the loop. By the time
                        // listeners are notified, every found object already holds its new Center.
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// stage, device: rotation
        /// </summary>
        /// <param name="parms">string[], IIAVector3[]</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateConfigInfo_RotationUnity(object parms)
        {
            // The 3D view sends three arrays here: ids, rotations and centers. Each found object
            // gets both its rotation and its center. The message is sent even when some ids were
            // not found.
            if (parms != null && parms is object[] arrParms)
            {
                // Any element count other than three, or any other element type, returns false and
                // nothing changes. For example, the two-array [ids, rotations] shape that the
                // outgoing rotation calls send is rejected here.
                if (arrParms.Length == 3 && arrParms[0] is string[] strObjIds && arrParms[1] is IIAVector3[] iiaVector3sRotationModel && arrParms[2] is IIAVector3[] iiaVector3Center)
                {
                    // Only the rotation array's length is checked against the ids.
                    if (strObjIds.Length >= 1 && strObjIds.Length == iiaVector3sRotationModel.Length)
                    {
                        for (int i = 0; i < strObjIds.Count(); i++)
                        {
                            string id = strObjIds[i];
                            // As in the center handler, GetObject must return a GeneralObject or
                            // null for the cast to succeed. Unknown ids are skipped.
                            GeneralObject? gen = (GeneralObject?)MasterDataManager.Default.GetObject(id);
                            if (gen != null)
                            {
                                // Set ConfigInfo Value
                                IIAVector3 iIAVector3 = new IIAVector3(iiaVector3sRotationModel[i].X, iiaVector3sRotationModel[i].Y, iiaVector3sRotationModel[i].Z);
                                // Rotation and Center are written together for each found object.
                                // With a duplicated id, the later index wins for both values.
                                gen.ConfigInfo.Rotation = iIAVector3;
                                // Stores the array element itself rather than a new vector as the
                                // rotation does.
                                gen.ConfigInfo.Center = iiaVector3Center[i];
                            }
                        }
                        // Listeners on DeviceUpdateConfigInfoRotation get the received array in
                        // its [ids, rotations, centers] order.
                        // UpdateConfigInfo_CenterAndRotationUnity and CalcCenteredRotationWpf
                        // build the same three-array order for this token.
                        WeakReferenceMessenger.Default.Send<object, string>(arrParms, MessageToken.DeviceUpdateConfigInfoRotation);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// stage, device, contents(3d model, video image): scale
        /// </summary>
        /// <param name="parms">string[], IIAVector3[]</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateConfigInfo_ScaleUnity(object parms)
        {
            // Accepts only [string[], IIAVector3[]] with at least one id and equal lengths.
            // Otherwise it returns false and nothing changes.
            if (parms != null && parms is object[] arrParms)
            {
                if (arrParms.Length == 2 && arrParms[0] is string[] strObjIds && arrParms[1] is IIAVector3[] iIAVector3s)
                {
                    if (strObjIds.Length >= 1 && strObjIds.Length == iIAVector3s.Length)
                    {
                        for (int i = 0; i < strObjIds.Count(); i++)
                        {
                            string id = strObjIds[i];
                            // The cast needs GetObject to return a GeneralObject or null; unknown
                            // ids are skipped.
                            GeneralObject? gen = (GeneralObject?)MasterDataManager.Default.GetObject(id);
                            if (gen != null)
                            {
                                // Set ConfigInfo Value
                                IIAVector3 iIAVector3 = new IIAVector3(iIAVector3s[i].X, iIAVector3s[i].Y, iIAVector3s[i].Z);
                                // Scaling is replaced with a vector built from the received
                                // components. With a duplicated id, the last index's value is the
                                // one kept.
                                gen.ConfigInfo.Scaling = iIAVector3;
                            }
                        }
                        // The received array is broadcast as object on
                        // DeviceUpdateConfigInfoScale. UpdateConfigInfo_RectUnity uses the same
                        // token and [ids, vectors] layout for its scale half.
                        WeakReferenceMessenger.Default.Send<object, string>(arrParms, MessageToken.DeviceUpdateConfigInfoScale);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// contents(3d model, video image): circle
        /// </summary>
        /// <param name="parms">string[], IIAVector3[]</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateConfigInfo_CircleUnity(object parms)
        {
            if (parms != null && parms is object[] arrParms)
            {
                // Needs exactly four elements: string[] ids, then float[] heights, radii and
                // angles, in that order. Any other layout returns false and nothing changes.
                if (arrParms.Length == 4 && arrParms[0] is string[] strObjIds && arrParms[1] is float[] fHeights && arrParms[2] is float[] fRadius && arrParms[3] is float[] fAngles)
                {
                    // Only checks that each array is non-empty, not that they match the id count.
                    // The loop indexes all four by id position, so a shorter array throws
                    // IndexOutOfRangeException.
                    if (strObjIds.Length >= 1 && fHeights.Length >= 1 && fRadius.Length >= 1 && fAngles.Length >= 1)
                    {
                        for (int i = 0; i < strObjIds.Count(); i++)
                        {
                            string id = strObjIds[i];
                            // 「Outline-High, Radius, Angle」反映済み
                            ContentsOutlineSimObject? contents = (ContentsOutlineSimObject?)MasterDataManager.Default.GetObject(id);
                            // The cast needs GetObject to return a ContentsOutlineSimObject or
                            // null for the id. Unknown ids are skipped while the rest are updated.
                            if (contents != null)
                            {
                                // The three circle values are written directly on the stored
                                // outline. ConfigInfo is not touched by this handler.
                                contents.Sim_Transform_CircleHeight = fHeights[i];
                                contents.Sim_Transform_CircleRadius = fRadius[i];
                                contents.Sim_Transform_CircleAngle = fAngles[i];
                            }
                        }
                        // 形状反映
                        WeakReferenceMessenger.Default.Send<object, string>(arrParms, MessageToken.DeviceUpdateConfigInfoCircle);
                        // The same payload goes out twice: once to update the shape and once for
                        // the circle radian listeners.
                        WeakReferenceMessenger.Default.Send<object, string>(arrParms, MessageToken.UpdateContentsCircleRadian);
                        // true is returned after both messages go out, whether or not any id
                        // matched a stored outline.
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// contents(3d model, video image): rect
        /// </summary>
        /// <param name="parms">string[], IIAVector3[]</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateConfigInfo_RectUnity(object parms)
        {
            if (parms != null && parms is object[] arrParms)
            {
                // Needs [string[] ids, IIAVector3[] centers, IIAVector3[] scales]. Unlike the
                // rotation handler, both vector arrays must match the id count.
                if (arrParms.Length == 3 && arrParms[0] is string[] strObjIds && arrParms[1] is IIAVector3[] iIAVector3s && arrParms[2] is IIAVector3[] iIAVector3sScale)
                {
                    if (strObjIds.Length >= 1 && strObjIds.Length == iIAVector3s.Length && strObjIds.Length == iIAVector3sScale.Length)
                    {
                        for (int i = 0; i < strObjIds.Count(); i++)
                        {
                            string id = strObjIds[i];
                            // The cast needs GetObject to return a GeneralObject or null; unknown
                            // ids are skipped.
                            GeneralObject? gen = (GeneralObject?)MasterDataManager.Default.GetObject(id);
                            if (gen != null)
                            {
                                // Set ConfigInfo Value
                                IIAVector3 positionObj = new IIAVector3(iIAVector3s[i].X, iIAVector3s[i].Y, iIAVector3s[i].Z);
                                // Each found object gets both Center and Scaling from the same
                                // index. For example, index 0 with center (1, 2, 3) and scale (2,
                                // 2, 2) sets both values on the first id's object.
                                gen.ConfigInfo.Center = positionObj;
                                IIAVector3 scaleObj = new IIAVector3(iIAVector3sScale[i].X, iIAVector3sScale[i].Y, iIAVector3sScale[i].Z);
                                gen.ConfigInfo.Scaling = scaleObj;
                            }
                        }

                        // Splits the combined payload into the two-array shapes the center and
                        // scale listeners already expect. Center is sent before scale.
                        var parmsPosition = new object[] { strObjIds, iIAVector3s };
                        // Listeners on DeviceUpdateConfigInfoCenter receive [ids, centers], the
                        // same shape UpdateConfigInfo_CenterUnity broadcasts on that token.
                        WeakReferenceMessenger.Default.Send<object, string>(parmsPosition, MessageToken.DeviceUpdateConfigInfoCenter);
                        var parmsScale = new object[] { strObjIds, iIAVector3sScale };
                        // 3D Model、Video Image & Image：Scaleの反映が必要
                        WeakReferenceMessenger.Default.Send<object, string>(parmsScale, MessageToken.DeviceUpdateConfigInfoScale);

                        // Returns true once both messages are sent. The combined three-array
                        // payload itself is never broadcast.
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Anchor: coordinate
        /// </summary>
        /// <param name="parms">string[], IIAVector3[]</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateStage_UserCoordinateUnity(object parms)
        {
            if (parms != null && parms is object[] arrParms)
            {
                // Nothing is stored locally. Anchor coordinates are only forwarded to listeners.
                if (arrParms.Length == 2 && arrParms[0] is string[] strObjIds && arrParms[1] is IIAVector3[] iIAVector3s)
                {
                    // At least one id and equal lengths are required; any other payload returns
                    // false.
                    if (strObjIds.Length >= 1 && strObjIds.Length == iIAVector3s.Length)
                    {
                        // Listeners get the received array unchanged, typed as object, on
                        // StageUpdateUserCoordinate.
                        WeakReferenceMessenger.Default.Send<object, string>(arrParms, MessageToken.StageUpdateUserCoordinate);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// test code & Anchor: ranging
        /// </summary>
        /// <param name="parms">string[], IIAVector3[]</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateStage_RangingUnity(object parms)
        {
            if (parms != null && parms is object[] arrParms)
            {
                // Expects exactly [IIAVector3, IIAVector3, float]. The float must be boxed as
                // float, not double, or the check fails.
                if (arrParms.Length == 3 && arrParms[0] is IIAVector3 && arrParms[1] is IIAVector3 && arrParms[2] is float)
                {
                    // Sent as Send<object[], string>. The messenger matches the exact message
                    // type, so only recipients registered for object[] on UpdateStage_Ranging
                    // receive it; one registered for object on that token does not.
                    WeakReferenceMessenger.Default.Send<object[], string>(arrParms, MessageToken.UpdateStage_Ranging);
                    return true;
                }
            }
            return false;
        }

        #region Structure

        /// <summary>
        /// structure prefab
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="iIAVectors"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateStructurePrefabWpf(string objId, StructurePrefabBase prefabBase, Action<bool> callBack = null)
        {
            // Only objId is checked; a null or empty id reports false without a remote call.
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }

            // Same [string[], StructurePrefabBase[]] layout as the batch overload.
            // UpdateStructurePrefabUnity accepts this layout as its incoming payload.
            object[] parms = [new string[] { objId }, new StructurePrefabBase[] { prefabBase }];

            // Both prefab overloads report UpdateStructurePrefabWpf as the method name.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// structure prefab
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="iIAVectors"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateStructurePrefabWpf(string[] objIds, StructurePrefabBase[] prefabBases, Action<bool> callBack = null)
        {
            // A null prefab array throws here, because only objIds is checked for null.
            if (objIds == null || objIds.Length == 0 || objIds.Length != prefabBases.Length)
            {
                callBack?.Invoke(false);
                return;
            }

            // UpdateStageWpf calls this overload with the structures it clamped. The prefabs it
            // passes are the very objects held by the stored structures.
            object parms = new object[] { objIds, prefabBases };

            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// structure prefab
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="iIAVectors"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateStructureMeshAreaSelectWpf(string objId, bool isOpen, Action<bool> callBack = null)
        {
            // Only objId is checked; isOpen is sent as given. A null or empty id reports false
            // without a remote call.
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }

            // The flag goes unwrapped next to the id array: [string[], bool].
            object[] parms = [new string[] { objId }, isOpen];

            // Reported as CreateStructureMeshAreaSelectWpf.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// structure prefab
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="iIAVectors"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateStructureMeshAreaSelectWpf(string objId, string modelPath, Action<bool> callBack = null)
        {
            // Only objId is checked; modelPath is sent as given, even when null or empty.
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }

            // The model path goes unwrapped next to the id array: [string[], string].
            object[] parms = [new string[] { objId }, modelPath];

            // Reported as UpdateStructureMeshAreaSelectWpf. Its [string[], string] payload differs
            // from the create call's [string[], bool] only in the second element.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// structure prefab
        /// </summary>
        ///<param name="parms">string, StructurePrefabBase</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateStructurePrefabUnity(object parms)
        {
            // Check whether it is nullable
            if (parms != null && parms is object[] arrParms)
            {
                // Needs exactly [string[] ids, StructurePrefabBase[] prefabs]. Through array
                // covariance, a StructureScreen[] or any other array of a subclass also matches
                // here. The concrete type of each element is checked only by the casts in the
                // switch.
                if (arrParms.Length == 2 && arrParms[0] is string[] strObjIds && arrParms[1] is StructurePrefabBase[] prefabBases)
                {
                    if (strObjIds != null && prefabBases != null)
                    {
                        // Only equal length is required here. Zero ids with zero prefabs pass: the
                        // loop does nothing and true is returned. Unequal lengths return false and
                        // nothing changes.
                        if (strObjIds.Length == prefabBases.Length)
                        {
                            for (int i = 0; i < strObjIds.Count(); i++)
                            {
                                // Reset for each id. It only carries the received prefab from the
                                // matched case to that case's message.
                                object? structurePrefabBase = null;
                                string id = strObjIds[i];
                                // GetObject must return a StructureObject for every id. An unknown
                                // id gives null, and reading StructureType then throws.
                                StructureObject? structureObject = (StructureObject?)MasterDataManager.Default.GetObject(id);
                                // The received prefab at the same index must have the concrete
                                // type of the stored structure's type, or the cast throws
                                // InvalidCastException. Types not listed here are skipped without
                                // a message.
                                switch (structureObject.StructureType)
                                {
                                    case StructureTypes.Screen:
                                        // Screen: the size, radius, ratio, unit, screen-type and
                                        // mode fields are copied onto the stored prefab one by
                                        // one. The stored prefab object keeps its identity while
                                        // taking the received values.
                                        var structureScreen = (StructureScreen)prefabBases[i];
                                        ((StructureScreen)structureObject.StructurePrefab).Width = structureScreen.Width;
                                        ((StructureScreen)structureObject.StructurePrefab).Height = structureScreen.Height;
                                        ((StructureScreen)structureObject.StructurePrefab).Diagonal = structureScreen.Diagonal;
                                        ((StructureScreen)structureObject.StructurePrefab).HorCircleRadius = structureScreen.HorCircleRadius;
                                        ((StructureScreen)structureObject.StructurePrefab).VerCircleRadius = structureScreen.VerCircleRadius;
                                        ((StructureScreen)structureObject.StructurePrefab).IsWidthByHeight = structureScreen.IsWidthByHeight;
                                        ((StructureScreen)structureObject.StructurePrefab).IsAspectRatio = structureScreen.IsAspectRatio;
                                        ((StructureScreen)structureObject.StructurePrefab).Unit = structureScreen.Unit;
                                        ((StructureScreen)structureObject.StructurePrefab).AspectRatio = structureScreen.AspectRatio;
                                        ((StructureScreen)structureObject.StructurePrefab).ScreenHorScreenType = structureScreen.ScreenHorScreenType;
                                        ((StructureScreen)structureObject.StructurePrefab).ScreenVerScreenType = structureScreen.ScreenVerScreenType;
                                        ((StructureScreen)structureObject.StructurePrefab).SeeThroughMode = structureScreen.SeeThroughMode;
                                        structurePrefabBase = structureScreen;
                                        // The message carries the received prefab, not the stored
                                        // one, typed as object on StructureUpdateInfo. One message
                                        // goes out per matched structure, so three screens in one
                                        // payload give three messages.
                                        WeakReferenceMessenger.Default.Send<object, string>(structurePrefabBase, MessageToken.StructureUpdateInfo);
                                        break;
                                    case StructureTypes.Cube:
                                        // Cube: the face flags, three sizes and see-through mode
                                        // are copied onto the stored prefab.
                                        var structureCube = (StructureCube)prefabBases[i];
                                        ((StructureCube)structureObject.StructurePrefab).IsTopFace = structureCube.IsTopFace;
                                        ((StructureCube)structureObject.StructurePrefab).IsBottomFace = structureCube.IsBottomFace;
                                        ((StructureCube)structureObject.StructurePrefab).Size_X = structureCube.Size_X;
                                        ((StructureCube)structureObject.StructurePrefab).Size_Y = structureCube.Size_Y;
                                        ((StructureCube)structureObject.StructurePrefab).Size_Z = structureCube.Size_Z;
                                        ((StructureCube)structureObject.StructurePrefab).SeeThroughMode = structureCube.SeeThroughMode;
                                        structurePrefabBase = structureCube;
                                        WeakReferenceMessenger.Default.Send<object, string>(structurePrefabBase, MessageToken.StructureUpdateInfo);
                                        break;
                                    case StructureTypes.Sphere:
                                        // Sphere: the start and end positions, radii, division and
                                        // see-through mode are copied onto the stored prefab.
                                        var structureSphere = (StructureSphere)prefabBases[i];
                                        ((StructureSphere)structureObject.StructurePrefab).VerticalStartPos = structureSphere.VerticalStartPos;
                                        ((StructureSphere)structureObject.StructurePrefab).VerticalEndPos = structureSphere.VerticalEndPos;
                                        ((StructureSphere)structureObject.StructurePrefab).HorizontalStartPos = structureSphere.HorizontalStartPos;
                                        ((StructureSphere)structureObject.StructurePrefab).HorizontalEndPos = structureSphere.HorizontalEndPos;
                                        ((StructureSphere)structureObject.StructurePrefab).Radius = structureSphere.Radius;
                                        ((StructureSphere)structureObject.StructurePrefab).RadiusX = structureSphere.RadiusX;
                                        ((StructureSphere)structureObject.StructurePrefab).RadiusY = structureSphere.RadiusY;
                                        ((StructureSphere)structureObject.StructurePrefab).RadiusZ = structureSphere.RadiusZ;
                                        ((StructureSphere)structureObject.StructurePrefab).Division = structureSphere.Division;
                                        ((StructureSphere)structureObject.StructurePrefab).SeeThroughMode = structureSphere.SeeThroughMode;
                                        structurePrefabBase = structureSphere;
                                        WeakReferenceMessenger.Default.Send<object, string>(structurePrefabBase, MessageToken.StructureUpdateInfo);
                                        break;
                                    case StructureTypes.Cylinder:
                                        // Cylinder: the entered fields are copied first. Then the
                                        // derived values are recomputed on the received prefab and
                                        // copied after, so Hypot, Circum and Diameter follow from
                                        // the new dimensions.
                                        var structureCylinder = (StructureCylinder)prefabBases[i];
                                        ((StructureCylinder)structureObject.StructurePrefab).IsTopFace = structureCylinder.IsTopFace;
                                        ((StructureCylinder)structureObject.StructurePrefab).IsBottomFace = structureCylinder.IsBottomFace;
                                        ((StructureCylinder)structureObject.StructurePrefab).Radius = structureCylinder.Radius;
                                        ((StructureCylinder)structureObject.StructurePrefab).RadiusX = structureCylinder.RadiusX;
                                        ((StructureCylinder)structureObject.StructurePrefab).RadiusZ = structureCylinder.RadiusZ;
                                        ((StructureCylinder)structureObject.StructurePrefab).Height = structureCylinder.Height;
                                        ((StructureCylinder)structureObject.StructurePrefab).Division = structureCylinder.Division;
                                        ((StructureCylinder)structureObject.StructurePrefab).CircleAngleStartPos = structureCylinder.CircleAngleStartPos;
                                        ((StructureCylinder)structureObject.StructurePrefab).CircleAngleEndPos = structureCylinder.CircleAngleEndPos;
                                        ((StructureCylinder)structureObject.StructurePrefab).SeeThroughMode = structureCylinder.SeeThroughMode;
                                        // The calculation of the length of the bevel and the circumference and diameter of the cylinder should be performed at the time of setting
                                        Utilities.Utilities.AutoCalculaterStructureCylinder(ref structureCylinder);
                                        ((StructureCylinder)structureObject.StructurePrefab).Hypot = structureCylinder.Hypot;
                                        ((StructureCylinder)structureObject.StructurePrefab).Circum = structureCylinder.Circum;
                                        ((StructureCylinder)structureObject.StructurePrefab).Diameter = structureCylinder.Diameter;
                                        // AutoCalculaterStructureCylinder takes the local by ref,
                                        // so it may replace it. The object copied from and sent
                                        // here is whatever the local holds after that call.
                                        structurePrefabBase = structureCylinder;
                                        WeakReferenceMessenger.Default.Send<object, string>(structurePrefabBase, MessageToken.StructureUpdateInfo);
                                        break;
                                    case StructureTypes.Pyramid:
                                        // Pyramid: the face flags, top and bottom face sizes,
                                        // shear angles and see-through mode are copied onto the
                                        // stored prefab.
                                        var StructurePyramid = (StructurePyramid)prefabBases[i];
                                        ((StructurePyramid)structureObject.StructurePrefab).IsTopFace = StructurePyramid.IsTopFace;
                                        ((StructurePyramid)structureObject.StructurePrefab).IsBottomFace = StructurePyramid.IsBottomFace;
                                        ((StructurePyramid)structureObject.StructurePrefab).TopFacex = StructurePyramid.TopFacex;
                                        ((StructurePyramid)structureObject.StructurePrefab).TopFacey = StructurePyramid.TopFacey;
                                        ((StructurePyramid)structureObject.StructurePrefab).TopFacez = StructurePyramid.TopFacez;
                                        ((StructurePyramid)structureObject.StructurePrefab).BottomFacex = StructurePyramid.BottomFacex;
                                        ((StructurePyramid)structureObject.StructurePrefab).BottomFacey = StructurePyramid.BottomFacey;
                                        ((StructurePyramid)structureObject.StructurePrefab).BottomFacez = StructurePyramid.BottomFacez;
                                        ((StructurePyramid)structureObject.StructurePrefab).ShearAnglex = StructurePyramid.ShearAnglex;
                                        ((StructurePyramid)structureObject.StructurePrefab).ShearAngley = StructurePyramid.ShearAngley;
                                        ((StructurePyramid)structureObject.StructurePrefab).ShearAnglez = StructurePyramid.ShearAnglez;
                                        ((StructurePyramid)structureObject.StructurePrefab).SeeThroughMode = StructurePyramid.SeeThroughMode;
                                        structurePrefabBase = StructurePyramid;
                                        WeakReferenceMessenger.Default.Send<object, string>(structurePrefabBase, MessageToken.StructureUpdateInfo);
                                        break;
                                    case StructureTypes.Cone:
                                        // Cone: the face flags, top and bottom radii, angle range,
                                        // height, division and see-through mode are copied. The
                                        // derived values are then recomputed as for the cylinder.
                                        var StructureCone = (StructureCone)prefabBases[i];
                                        ((StructureCone)structureObject.StructurePrefab).IsTopFace = StructureCone.IsTopFace;
                                        ((StructureCone)structureObject.StructurePrefab).IsBottomFace = StructureCone.IsBottomFace;
                                        ((StructureCone)structureObject.StructurePrefab).TopRadius = StructureCone.TopRadius;
                                        ((StructureCone)structureObject.StructurePrefab).TopRadiusX = StructureCone.TopRadiusX;
                                        ((StructureCone)structureObject.StructurePrefab).TopRadiusZ = StructureCone.TopRadiusZ;
                                        ((StructureCone)structureObject.StructurePrefab).CircleAngleStartPos = StructureCone.CircleAngleStartPos;
                                        ((StructureCone)structureObject.StructurePrefab).CircleAngleEndPos = StructureCone.CircleAngleEndPos;
                                        ((StructureCone)structureObject.StructurePrefab).BottomRadius = StructureCone.BottomRadius;
                                        ((StructureCone)structureObject.StructurePrefab).BottomRadiusX = StructureCone.BottomRadiusX;
                                        ((StructureCone)structureObject.StructurePrefab).BottomRadiusZ = StructureCone.BottomRadiusZ;
                                        ((StructureCone)structureObject.StructurePrefab).ConeHeight = StructureCone.ConeHeight;
                                        ((StructureCone)structureObject.StructurePrefab).Division = StructureCone.Division;
                                        ((StructureCone)structureObject.StructurePrefab).SeeThroughMode = StructureCone.SeeThroughMode;
                                        // 斜边长度与圆柱体的圆周和直径的计算应在设置时进行
                                        Utilities.Utilities.AutoCalculaterStructureCone(ref StructureCone);
                                        ((StructureCone)structureObject.StructurePrefab).Hypot = StructureCone.Hypot;
                                        ((StructureCone)structureObject.StructurePrefab).Circum = StructureCone.Circum;
                                        ((StructureCone)structureObject.StructurePrefab).Diameter = StructureCone.Diameter;
                                        // As with the cylinder, the by-ref call may replace the
                                        // local, and the object sent is the local as it stands
                                        // after that call.
                                        structurePrefabBase = StructureCone;
                                        WeakReferenceMessenger.Default.Send<object, string>(structurePrefabBase, MessageToken.StructureUpdateInfo);
                                        break;
                                    case StructureTypes.Torus:
                                        // Torus: the angle ranges, outside and inner radii,
                                        // division and see-through mode are copied onto the stored
                                        // prefab.
                                        var StructureTorus = (StructureTorus)prefabBases[i];
                                        ((StructureTorus)structureObject.StructurePrefab).VerticalStartPos = StructureTorus.VerticalStartPos;
                                        ((StructureTorus)structureObject.StructurePrefab).VerticalEndPos = StructureTorus.VerticalEndPos;
                                        ((StructureTorus)structureObject.StructurePrefab).HorizontalStartPos = StructureTorus.HorizontalStartPos;
                                        ((StructureTorus)structureObject.StructurePrefab).HorizontalEndPos = StructureTorus.HorizontalEndPos;
                                        ((StructureTorus)structureObject.StructurePrefab).OutsideRadius = StructureTorus.OutsideRadius;
                                        ((StructureTorus)structureObject.StructurePrefab).OutsideRadiusX = StructureTorus.OutsideRadiusX;
                                        ((StructureTorus)structureObject.StructurePrefab).OutsideRadiusZ = StructureTorus.OutsideRadiusZ;
                                        ((StructureTorus)structureObject.StructurePrefab).InnerRadius = StructureTorus.InnerRadius;
                                        ((StructureTorus)structureObject.StructurePrefab).InnerRadiusX = StructureTorus.InnerRadiusX;
                                        ((StructureTorus)structureObject.StructurePrefab).InnerRadiusY = StructureTorus.InnerRadiusY;
                                        ((StructureTorus)structureObject.StructurePrefab).Division = StructureTorus.Division;
                                        ((StructureTorus)structureObject.StructurePrefab).SeeThroughMode = StructureTorus.SeeThroughMode;
                                        structurePrefabBase = StructureTorus;
                                        WeakReferenceMessenger.Default.Send<object, string>(structurePrefabBase, MessageToken.StructureUpdateInfo);
                                        break;
                                    case StructureTypes.Plane:
                                        // Plane: the vertex, two sizes and see-through mode are
                                        // copied.
                                        var structurePlane = (StructurePlane)prefabBases[i];
                                        ((StructurePlane)structureObject.StructurePrefab).Vertex = structurePlane.Vertex;
                                        ((StructurePlane)structureObject.StructurePrefab).Size_X = structurePlane.Size_X;
                                        ((StructurePlane)structureObject.StructurePrefab).Size_Y = structurePlane.Size_Y;
                                        ((StructurePlane)structureObject.StructurePrefab).SeeThroughMode = structurePlane.SeeThroughMode;
                                        structurePrefabBase = structurePlane;
                                        WeakReferenceMessenger.Default.Send<object, string>(structurePrefabBase, MessageToken.StructureUpdateInfo);
                                        break;
                                    case StructureTypes.Human:
                                        var StructureHuman = (StructureHuman)prefabBases[i];
                                        ((StructureHuman)structureObject.StructurePrefab).Type = StructureHuman.Type;
                                        ((StructureHuman)structureObject.StructurePrefab).Shape = StructureHuman.Shape;
                                        ((StructureHuman)structureObject.StructurePrefab).Columns = StructureHuman.Columns;
                                        ((StructureHuman)structureObject.StructurePrefab).Rows = StructureHuman.Rows;
                                        structurePrefabBase = StructureHuman;
                                        WeakReferenceMessenger.Default.Send<object, string>(structurePrefabBase, MessageToken.StructureUpdateInfo);
                                        break;
                                }
                            }
                            // true means the payload shape and lengths were accepted. It is
                            // returned even when some structure types matched no case and were
                            // skipped.
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion Structure

        /// <summary>
        /// stage
        /// </summary>
        /// <param name="prefabBase"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateStageWpf(StageObject prefabBase, Action<object> callBack = null)
        {
            // Before the stage is sent, every structure and content outline that exceeds the
            // current stage limits is clamped and pushed to the 3D view in four batches:
            // structures, flat-90 scales, flat-circle outlines, then circle outlines. The stage
            // update is sent last.
            var parms = new[] { prefabBase };
            // Reused by each case; every case assigns it before reading, so no value carries over
            // between objects.
            float maxWidthOrLength = 0;
            // A case sets this to true only when at least one dimension was clamped. Each case
            // resets it first, so a flag left by an earlier object never queues a later one.
            bool isFinished = false;
            // Structure and content limits come from the "Max" entry of these two dictionaries. A
            // missing "Max" key throws KeyNotFoundException once an object reaches a case that
            // reads it.
            Dictionary<string, float> one = Utilities.Utilities.getMaxWHD(true);
            // one (from getMaxWHD(true)) caps sphere and cylinder radii, cylinder height, pyramid
            // bottom faces, cone bottom radii and height, and every content outline. two (from
            // getMaxWHD(false)) caps only pyramid top faces, cone top radii and torus radii.
            // Screens and cubes use the stage size instead.
            Dictionary<string, float> two = Utilities.Utilities.getMaxWHD(false);

            // Structure ids and their clamped prefabs, filled in pairs so that index i of each
            // list belongs to the same structure.
            List<string> structureIds = new List<string>();
            List<StructurePrefabBase> structurePrefabBase = new List<StructurePrefabBase> { };         // screen・head・ect...structure params

            // Flat_Ver_90 outline ids and their clamped scale vectors, paired by index and later
            // sent through the scale batch.
            List<string> isObjScaleIds = new List<string>();
            List<IIAVector3> isObjScaleVector = new List<IIAVector3>();

            // Flat-circle outline ids, paired by index with the outline objects themselves.
            List<string> isObjFlatCircleIds = new List<string>();
            List<ContentsOutlineSimObject> isObjFlatCircleVector = new List<ContentsOutlineSimObject>();

            // Circle outline ids, paired by index with the outline objects that were clamped in
            // place.
            List<string> isObjCircleIds = new List<string>();
            List<ContentsOutlineSimObject> isObjCircleVector = new List<ContentsOutlineSimObject>();

            // Only the first stage in the list is used. With no stage, a blank StageObject is kept
            // and its empty ObjId makes every clamp below skip.
            var stage = new StageObject();
            // StageList() is read up to three times here. Its first element supplies the limits
            // for screens and cubes, and its ObjId gates every clamp below.
            if (MasterDataManager.Default.StageList() != null && MasterDataManager.Default.StageList().Count > 0)
            {
                stage = MasterDataManager.Default.StageList()[0];
            }

            // Each case either clamps and queues the structure (break) or moves on to the next
            // object (continue). Structures that already fit are never sent.
            foreach (var objBase in MasterDataManager.Default.AllObjectList()) // structure params change
            {
                // A StructureObject whose case ends in break goes on to the content test below,
                // which matters only if it is also a ContentsOutlineSimObject. A case that ends in
                // continue skips that test.
                if (objBase is StructureObject)
                {
                    var structureObject = (StructureObject)objBase;
                    switch (structureObject.StructureType)
                    {
                        // These structure types are never clamped here.
                        case StructureTypes.HeadSphere: continue;
                        case StructureTypes.PropSphere: continue;
                        case StructureTypes.PropCylinder: continue;
                        case StructureTypes.PropCone: continue;
                        case StructureTypes.PropPyramid: continue;
                        case StructureTypes.PropTorus: continue;
                        case StructureTypes.Plane: continue;
                        case StructureTypes.Screen:
                            {
                                // With no stage loaded, every clamping case continues here.
                                // Nothing is queued, and only the stage call at the end goes out.
                                if (string.IsNullOrEmpty(stage.ObjId))
                                {
                                    continue;
                                }
                                isFinished = false;
                                // Width
                                var structureScreen = (StructureScreen)structureObject.StructurePrefab;
                                // Changes the prefab held by the stored structure directly, so the
                                // local model is already clamped before the 3D view is told.
                                if (structureScreen.Width > stage.Property.Size.X)
                                {
                                    // Screen width is capped at the stage's X size. For example,
                                    // stage X 5 and width 7 give width 5, and the screen is
                                    // queued.
                                    structureScreen.Width = stage.Property.Size.X;
                                    isFinished = true;
                                }

                                // Height
                                if (stage.Property.Type == StageTypes.InDoor && structureScreen.Height > stage.Property.Size.Y)
                                {
                                    // Height is capped at the stage's Y size only for indoor
                                    // stages. Any other stage type leaves the height as it is.
                                    structureScreen.Height = stage.Property.Size.Y;
                                    isFinished = true;
                                }

                                if (!isFinished) continue;

                                // The screen is queued only after a clamp. The queued prefab is
                                // the stored screen object itself, already changed.
                                structureIds.Add(structureObject.ObjId);
                                structurePrefabBase.Add(structureScreen);
                                break;
                            }
                        case StructureTypes.Cube:
                            {
                                if (string.IsNullOrEmpty(stage.ObjId))
                                {
                                    continue;
                                }
                                isFinished = false;

                                // X
                                var structureCube = (StructureCube)structureObject.StructurePrefab;
                                // Cube X and Z are capped at the stage's X and Z size. Y is capped
                                // only indoors, as with screen height. For example, an indoor
                                // stage of (5, 3, 4) and a cube of (6, 2, 4) give X 5 and queue
                                // the cube; Z 4 equals its limit and is kept.
                                if (structureCube.Size_X > stage.Property.Size.X)
                                {
                                    structureCube.Size_X = stage.Property.Size.X;
                                    isFinished = true;
                                }

                                // Y
                                if (stage.Property.Type == StageTypes.InDoor && structureCube.Size_Y > stage.Property.Size.Y)
                                {
                                    structureCube.Size_Y = stage.Property.Size.Y;
                                    isFinished = true;
                                }

                                // Z
                                if (structureCube.Size_Z > stage.Property.Size.Z)
                                {
                                    structureCube.Size_Z = stage.Property.Size.Z;
                                    isFinished = true;
                                }

                                if (!isFinished) continue;

                                structureIds.Add(structureObject.ObjId);
                                structurePrefabBase.Add(structureCube);
                                break;
                            }
                        case StructureTypes.Sphere:
                            {
                                if (string.IsNullOrEmpty(stage.ObjId))
                                {
                                    continue;
                                }
                                // Sphere radii are capped at half of the Max value, e.g. Max 10
                                // gives each radius a cap of 5.
                                maxWidthOrLength = one["Max"];

                                isFinished = false;
                                // The cast reads the stored prefab, so the clamps below change the
                                // structure held by MasterDataManager directly.
                                var structureSphere = (StructureSphere)structureObject.StructurePrefab;
                                // RadiusX
                                if (structureSphere.RadiusX > maxWidthOrLength / 2)
                                {
                                    structureSphere.RadiusX = maxWidthOrLength / 2;
                                    isFinished = true;
                                }

                                // RadiusY
                                if (structureSphere.RadiusY > maxWidthOrLength / 2)
                                {
                                    structureSphere.RadiusY = maxWidthOrLength / 2;
                                    isFinished = true;
                                }

                                // RadiusZ
                                if (structureSphere.RadiusZ > maxWidthOrLength / 2)
                                {
                                    structureSphere.RadiusZ = maxWidthOrLength / 2;
                                    isFinished = true;
                                }

                                if (!isFinished) continue;

                                structureIds.Add(structureObject.ObjId);
                                structurePrefabBase.Add(structureSphere);
                                break;
                            }
                        case StructureTypes.Cylinder:
                            {
                                if (string.IsNullOrEmpty(stage.ObjId))
                                {
                                    continue;
                                }

                                // Cylinder radii are capped at half of Max, but height is capped
                                // at the full Max, e.g. Max 10 gives radius 5 and height 10.
                                maxWidthOrLength = one["Max"];
                                isFinished = false;

                                // Diameter
                                var structureCylinder = (StructureCylinder)structureObject.StructurePrefab;
                                // Only RadiusX, RadiusZ and Height are checked for a cylinder.
                                if (structureCylinder.RadiusX > (maxWidthOrLength / 2))
                                {
                                    structureCylinder.RadiusX = (maxWidthOrLength / 2);
                                    isFinished = true;
                                }

                                // Height
                                if (structureCylinder.Height > maxWidthOrLength)
                                {
                                    structureCylinder.Height = maxWidthOrLength;
                                    isFinished = true;
                                }

                                //Circum
                                if (structureCylinder.RadiusZ > (maxWidthOrLength / 2))
                                {
                                    structureCylinder.RadiusZ = (maxWidthOrLength / 2);
                                    isFinished = true;
                                }

                                if (!isFinished) continue;

                                structureIds.Add(structureObject.ObjId);
                                structurePrefabBase.Add(structureCylinder);
                                break;
                            }
                        case StructureTypes.Pyramid:
                            {
                                if (string.IsNullOrEmpty(stage.ObjId))
                                {
                                    continue;
                                }

                                // Pyramid top faces are capped by the Max of getMaxWHD(false).
                                // Bottom faces switch to the Max of getMaxWHD(true) further down,
                                // so the order of the two assignments matters.
                                maxWidthOrLength = two["Max"];
                                isFinished = false;
                                var structurePyramid = (StructurePyramid)structureObject.StructurePrefab;
                                // TopSizeX
                                if (structurePyramid.TopFacex > maxWidthOrLength)
                                {
                                    structurePyramid.TopFacex = maxWidthOrLength;
                                    isFinished = true;
                                }

                                // TopSizeZ
                                if (structurePyramid.TopFacez > maxWidthOrLength)
                                {
                                    structurePyramid.TopFacez = maxWidthOrLength;
                                    isFinished = true;
                                }

                                // For example, if two's Max is 6 and one's Max is 10, top faces
                                // are capped at 6 and bottom faces at 10. A top face of 8 then
                                // becomes 6, while a bottom face of 8 stays.
                                maxWidthOrLength = one["Max"];
                                // BasicSizeX
                                if (structurePyramid.BottomFacex > maxWidthOrLength)
                                {
                                    structurePyramid.BottomFacex = maxWidthOrLength;
                                    isFinished = true;
                                }

                                // BasicSizeY
                                if (structurePyramid.BottomFacey > maxWidthOrLength)
                                {
                                    structurePyramid.BottomFacey = maxWidthOrLength;
                                    isFinished = true;
                                }

                                // BasicSizeZ
                                if (structurePyramid.BottomFacez > maxWidthOrLength)
                                {
                                    structurePyramid.BottomFacez = maxWidthOrLength;
                                    isFinished = true;
                                }

                                if (!isFinished) continue;

                                structureIds.Add(structureObject.ObjId);
                                structurePrefabBase.Add(structurePyramid);
                                break;
                            }
                        case StructureTypes.Cone:
                            {
                                if (string.IsNullOrEmpty(stage.ObjId))
                                {
                                    continue;
                                }

                                // Cone top radii use half the Max of getMaxWHD(false). Bottom
                                // radii and height use half the Max of getMaxWHD(true), e.g. 8 and
                                // 10 give caps of 4 and 5.
                                maxWidthOrLength = two["Max"];
                                isFinished = false;
                                var structureCone = (StructureCone)structureObject.StructurePrefab;
                                // TopRadiusX
                                if (structureCone.TopRadiusX > maxWidthOrLength / 2)
                                {
                                    structureCone.TopRadiusX = maxWidthOrLength / 2;
                                    isFinished = true;
                                }

                                // TopRadiusZ
                                if (structureCone.TopRadiusZ > maxWidthOrLength / 2)
                                {
                                    structureCone.TopRadiusZ = maxWidthOrLength / 2;
                                    isFinished = true;
                                }
                                // The cone height is halved like the radii, but the cylinder
                                // height above uses the full Max. For example, a Max of 10 caps a
                                // cone height at 5 and a cylinder height at 10.
                                maxWidthOrLength = one["Max"];
                                // BottomRadiusX
                                if (structureCone.BottomRadiusX > maxWidthOrLength / 2)
                                {
                                    structureCone.BottomRadiusX = maxWidthOrLength / 2;
                                    isFinished = true;
                                }

                                // ConeHeight
                                if (structureCone.ConeHeight > maxWidthOrLength / 2)
                                {
                                    structureCone.ConeHeight = maxWidthOrLength / 2;
                                    isFinished = true;
                                }

                                // BottomRadiusZ
                                if (structureCone.BottomRadiusZ > maxWidthOrLength / 2)
                                {
                                    structureCone.BottomRadiusZ = maxWidthOrLength / 2;
                                    isFinished = true;
                                }

                                if (!isFinished) continue;

                                structureIds.Add(structureObject.ObjId);
                                structurePrefabBase.Add(structureCone);
                                break;
                            }
                        case StructureTypes.Torus:
                            {
                                if (string.IsNullOrEmpty(stage.ObjId))
                                {
                                    continue;
                                }

                                // Torus radii are capped at the full Max of getMaxWHD(false),
                                // without halving.
                                maxWidthOrLength = two["Max"];
                                isFinished = false;
                                // InnerRadiusX
                                var structureTorus = (StructureTorus)structureObject.StructurePrefab;
                                // For example, with two's Max at 3, an inner radius of 4 becomes
                                // 3, while an outside radius of 2.5 is kept.
                                if (structureTorus.InnerRadiusX > maxWidthOrLength)
                                {
                                    structureTorus.InnerRadiusX = maxWidthOrLength;
                                    isFinished = true;
                                }

                                // InnerRadiusY
                                if (structureTorus.InnerRadiusY > maxWidthOrLength)
                                {
                                    structureTorus.InnerRadiusY = maxWidthOrLength;
                                    isFinished = true;
                                }

                                // OutSideRadiusX
                                if (structureTorus.OutsideRadiusX > maxWidthOrLength)
                                {
                                    structureTorus.OutsideRadiusX = maxWidthOrLength;
                                    isFinished = true;
                                }

                                // OutSideRadiusZ
                                if (structureTorus.OutsideRadiusZ > maxWidthOrLength)
                                {
                                    structureTorus.OutsideRadiusZ = maxWidthOrLength;
                                    isFinished = true;
                                }

                                if (!isFinished) continue;

                                structureIds.Add(structureObject.ObjId);
                                structurePrefabBase.Add(structureTorus);
                                break;
                            }
                        // Structure types not listed here skip both the structure queue and the
                        // content test below.
                        default: continue;
                    }
                }
                // Content outlines are handled only while a stage exists. Their width-type limits
                // are Max times √2, e.g. Max 10 gives about 14.14.
                if (objBase is ContentsOutlineSimObject && !string.IsNullOrEmpty(stage.ObjId))  // contents params change
                {
                    // Reset for each outline, so only this outline's own clamps decide whether it
                    // is queued.
                    isFinished = false;
                    // Width(Length)
                    maxWidthOrLength = one["Max"];
                    float scaleX = 0;
                    float scaleY = 0;
                    float scaleZ = 0;
                    // Upper bound, in the same units as Sim_Transform_CircleAngle, for the
                    // circle-angle clamp below.
                    float angleOne = 360;
                    ContentsOutlineSimObject contentsOutlineSimObject = (ContentsOutlineSimObject)objBase;
                    // The scale starts from the current ConfigInfo values, so a component that
                    // fits is sent unchanged next to one that was clamped. For example, Max 10 and
                    // scaling (20, 3, 1) give about (14.14, 3, 1).
                    scaleX = contentsOutlineSimObject.ConfigInfo.Scaling.X;
                    scaleY = contentsOutlineSimObject.ConfigInfo.Scaling.Y;
                    scaleZ = contentsOutlineSimObject.ConfigInfo.Scaling.Z;
                    // For Flat_Ver_90 the clamped scale is only queued for the scale message.
                    // ConfigInfo.Scaling on the local object is left unchanged here.
                    if (contentsOutlineSimObject.ContentsOutlineTypes == ContentsOutlineTypes.Flat_Ver_90)
                    {
                        // Each component is compared with Max·√2. √2 is computed in double and
                        // narrowed to float before the multiply.
                        if (contentsOutlineSimObject.ConfigInfo.Scaling.X > maxWidthOrLength * (float)Math.Sqrt(2))
                        {
                            scaleX = maxWidthOrLength * (float)Math.Sqrt(2);
                            isFinished = true;
                        }

                        if (contentsOutlineSimObject.ConfigInfo.Scaling.Y > maxWidthOrLength * (float)Math.Sqrt(2))
                        {
                            scaleY = maxWidthOrLength * (float)Math.Sqrt(2);
                            isFinished = true;
                        }

                        if (contentsOutlineSimObject.ConfigInfo.Scaling.Z > maxWidthOrLength * (float)Math.Sqrt(2))
                        {
                            scaleZ = maxWidthOrLength * (float)Math.Sqrt(2);
                            isFinished = true;
                        }

                        if (isFinished)
                        {
                            IIAVector3 iIAVectorObj = new IIAVector3(scaleX, scaleY, scaleZ);
                            isObjScaleIds.Add(contentsOutlineSimObject.ObjId);
                            isObjScaleVector.Add(iIAVectorObj);
                        }
                    }
                    else
                    {
                        // Sim_Transform_IsFlatOrCircle picks the flat-circle branch when true and
                        // the circle branch when false. Both branches use the same Max from one.
                        if (contentsOutlineSimObject.Sim_Transform_IsFlatOrCircle)
                        {
                            if (contentsOutlineSimObject.ConfigInfo.Scaling.X > maxWidthOrLength * (float)Math.Sqrt(2))
                            {
                                scaleX = maxWidthOrLength * (float)Math.Sqrt(2);
                                isFinished = true;
                            }

                            if (contentsOutlineSimObject.ConfigInfo.Scaling.Y > maxWidthOrLength * (float)Math.Sqrt(2))
                            {
                                scaleY = maxWidthOrLength * (float)Math.Sqrt(2);
                                isFinished = true;
                            }

                            if (contentsOutlineSimObject.ConfigInfo.Scaling.Z > maxWidthOrLength * (float)Math.Sqrt(2))
                            {
                                scaleZ = maxWidthOrLength * (float)Math.Sqrt(2);
                                isFinished = true;
                            }

                            if (isFinished)
                            {
                                // Flat-circle outlines get the clamped scale written locally, and
                                // the whole object is queued.
                                contentsOutlineSimObject.ConfigInfo.Scaling = new IIAVector3(scaleX, scaleY, scaleZ);
                                isObjFlatCircleIds.Add(contentsOutlineSimObject.ObjId);
                                isObjFlatCircleVector.Add(contentsOutlineSimObject);
                            }
                        }
                        else
                        {
                            isFinished = false;

                            //Height
                            if (contentsOutlineSimObject.Sim_Transform_CircleHeight > maxWidthOrLength * (float)Math.Sqrt(2))
                            {
                                // Circle outlines are clamped in place: height to Max·√2, radius
                                // to Max/2 and angle to 360. For example, Max 10 and angle 400
                                // give 14.14, 5 and 360.
                                contentsOutlineSimObject.Sim_Transform_CircleHeight = maxWidthOrLength * (float)Math.Sqrt(2);
                                isFinished = true;
                            }

                            //CircleRadius
                            if (contentsOutlineSimObject.Sim_Transform_CircleRadius > maxWidthOrLength / 2)
                            {
                                contentsOutlineSimObject.Sim_Transform_CircleRadius = maxWidthOrLength / 2;
                                isFinished = true;
                            }

                            //CircleAngle
                            if (contentsOutlineSimObject.Sim_Transform_CircleAngle > angleOne)
                            {
                                contentsOutlineSimObject.Sim_Transform_CircleAngle = angleOne;
                                isFinished = true;
                            }

                            if (isFinished)
                            {
                                // Queued outlines are already changed in place, so the batch
                                // circle update reads the clamped height, radius and angle from
                                // them.
                                isObjCircleIds.Add(contentsOutlineSimObject.ObjId);
                                isObjCircleVector.Add(contentsOutlineSimObject);
                            }
                        }
                    }
                }
            }


            // The lists become arrays here because the batch overloads take arrays.
            string[] structureIdss = structureIds.ToArray();
            StructurePrefabBase[] structurePrefabBasess = structurePrefabBase.ToArray();
            // With nothing clamped, no structure call is made.
            if (structureIdss.Length > 0)
            {
                // The result of each batch is discarded. The stage call below does not wait for
                // these replies.
                UpdateStructurePrefabWpf(structureIdss, structurePrefabBasess, v => { });
            }

            // Pauses one millisecond per structure sent, e.g. 3 clamped structures give a 3 ms
            // pause. With none sent, Sleep(0) only yields the thread. The pauses run on the
            // calling thread, in order, before the stage itself is sent.
            System.Threading.Thread.Sleep(structureIdss.Length);

            string[] isObjScaleIdss = isObjScaleIds.ToArray();
            IIAVector3[] isObjScaleVectorss = isObjScaleVector.ToArray();
            if (isObjScaleIdss.Length > 0)
            {
                // Calls this class's own batch scale method, which reports its own name to the
                // remote side. The clamped scales therefore arrive as an ordinary scale update.
                UpdateConfigInfo_ScaleWpf(isObjScaleIdss, isObjScaleVectorss, v => { });
            }

            // Same one-millisecond-per-item pause as after the structures. For example, two queued
            // scales give a 2 ms pause.
            System.Threading.Thread.Sleep(isObjScaleIdss.Length);

            string[] isObjFlatCircleIdss = isObjFlatCircleIds.ToArray();
            ContentsOutlineSimObject[] isObjFlatCircleVectorss = isObjFlatCircleVector.ToArray();
            if (isObjFlatCircleIdss.Length > 0)
            {
                // The outlines passed here already hold their clamped Scaling, written in the loop
                // above.
                UpdateConfigInfo_FlatCircleWpf(isObjFlatCircleIdss, isObjFlatCircleVectorss, v => { });
            }

            System.Threading.Thread.Sleep(isObjFlatCircleIdss.Length);

            string[] isObjCircleIdss = isObjCircleIds.ToArray();
            ContentsOutlineSimObject[] isObjCircleVectorss = isObjCircleVector.ToArray();
            if (isObjCircleIdss.Length > 0)
            {
                // The batch circle method sends only each outline's height, radius and angle,
                // which the loop clamped in place.
                UpdateConfigInfo_CircleWpf(isObjCircleIdss, isObjCircleVectorss, v => { });
            }

            System.Threading.Thread.Sleep(isObjCircleIdss.Length);

            // The stage reply is passed to the callback as a raw object and not cast to bool,
            // unlike the other updates.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   // Reported as UpdateStageWpf with a one-element StageObject[] payload. A null
                   // reply leaves the callback uncalled.
                   if (objs != null)
                   {
                       callBack?.Invoke(objs);
                   }
               }
            );
        }

        /// <summary>
        /// camera
        /// </summary>
        /// <param name="prefabBase"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateCameraWpf(CameraObject prefabBase, Action<bool> callBack = null)
        {
            // new[] infers CameraObject[], so the payload is a one-element typed array, not an
            // object[]. A null prefabBase goes out as a single null element.
            var parms = new[] { prefabBase };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// cameraProperty
        /// </summary>
        /// <param name="prefabBase"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateCameraPropertWpf(CameraObject prefabBase, Action<nint> callBack = null)
        {
            // Same one-element CameraObject[] payload as UpdateCameraWpf. Only the method name,
            // UpdateCameraPropertWpf, differs, along with the way the reply is read.
            var parms = new[] { prefabBase };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       // The reply is expected as an object array whose second element holds
                       // native handles. Only the first handle is passed on.
                       nint[] handleArray = ((object[])objs)[1] as nint[];
                       // For example, a reply of [x, new nint[] { h1, h2 }] passes h1 to the
                       // callback. The catch covers the InvalidOperationException thrown just
                       // below, not failures of the cast above.
                       try
                       {
                           if (handleArray != null)
                           {
                               callBack?.Invoke(handleArray[0]);
                           }
                           else
                           {
                               // A missing handle array is logged rather than thrown to the
                               // caller, and the callback is not invoked.
                               throw new InvalidOperationException("UpdateObjectMsg.cs UpdateCameraPropertWpf receivers is null");
                           }
                       }
                       catch (InvalidOperationException e)
                       {
                           // Logged through LogUtils.Error; the reply handler then returns
                           // normally.
                           LogUtils.Error(e);
                       }
                   }
               }
            );
        }

        /// <summary>
        /// device3dsim
        /// </summary>
        /// <param name="prefabBase"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateDeviceList3DSimulatorWpf(DeviceList3DSimulatorObject prefabBase, Action<bool> callBack = null)
        {
            // Sends a one-element DeviceList3DSimulatorObject[] payload, reported as
            // UpdateDeviceList3DSimulatorWpf. No argument is checked.
            var parms = new[] { prefabBase };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// light color
        /// </summary>
        /// <param name="prefabBase"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateLightWpf(LightObject prefabBase, Action<bool> callBack = null)
        {
            // Sends a one-element LightObject[] payload under the name UpdateLightWpf. No argument
            // is checked.
            var parms = new[] { prefabBase };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// markdimension
        /// </summary>
        /// <param name="prefabBase"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateDimensionWpf(DimensionObject prefabBase, Action<bool> callBack = null)
        {
            // Sends a one-element DimensionObject[] payload under the name UpdateDimensionWpf. No
            // argument is checked.
            var parms = new[] { prefabBase };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// LedDisplay
        /// </summary>
        /// <param name="prefabBase"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateLedDisplayWpf(LedDisplayObject prefabBase, Action<bool> callBack = null)
        {
            // Sends a one-element LedDisplayObject[] payload under the name UpdateLedDisplayWpf.
            var parms = new[] { prefabBase };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// AddSceneItem
        /// </summary>
        /// <param name="prefabBase"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddSceneItemWpf(string objName, string imagePath, Action<bool> callBack = null)
        {
            // Sends [objName, imagePath] as given, with no checks, under the name AddSceneItemWpf.
            var parms = new object[] { objName, imagePath };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// update lock
        /// </summary>
        /// <param name="prefabBase"></param>
        /// <param name="b"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateDeviceLockWpf(string[] objIds, bool b, Action<bool> callBack = null)
        {
            // No validation is done. The id array and flag are sent as they are, even if empty.
            var parms = new object[] { objIds, b };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// update showHide
        /// </summary>
        /// <param name="prefabBase"></param>
        /// <param name="b"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateDeviceShowHideWpf(string[] objIds, bool b, Action<bool> callBack = null)
        {
            // Same [string[], bool] layout as the lock update, and again nothing is validated.
            // Only the name UpdateDeviceShowHideWpf differs.
            var parms = new object[] { objIds, b };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// Sends the single id string as the only element of an object[], unchecked, under the name
        /// DeviceDoubleClickWpf.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeviceDoubleClickWpf(string objIds, Action<bool> callBack = null)
        {
            var parms = new object[] { objIds };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// 2Dカメラメモ　クリック連携
        /// </summary>
        /// <param name="objIds"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeviceDoubleClickQuadWpf(ViewPortType viewPortType, string objIds, Action<bool> callBack = null)
        {
            // The viewport type goes first, then the id.
            var parms = new object[] { viewPortType, objIds };
            // Reported as DeviceDoubleClickQuadWpf. The enum value is boxed into the object[] in
            // front of the id.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// update name
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="iIAVector3"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateDeviceNameWpf(string objId, string name, Action<bool> callBack = null)
        {
            // Sends [objId, name] as given, with no checks, under the name UpdateDeviceNameWpf.
            var parms = new object[] { objId, name };

            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        #region Scene
        /// <summary>
        /// Sends the scene as a one-element SceneObject[] under the name UpdateSceneWpf. A non-null
        /// reply must be a boxed bool.
        /// </summary>
        public void UpdateSceneWpf(SceneObject prefabBase, Action<bool> callBack = null)
        {
            var parms = new[] { prefabBase };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// Walk-through play
        /// </summary>
        /// <param name="soList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlaySceneListWpf(List<SceneObject> soList, float interval, float StayDuration, bool isDoubleClickEvent, Action<bool> callBack = null)
        {
            // The list is copied to an array before sending. Later changes to the list do not
            // affect the sent payload.
            var scenes = soList.ToArray();
            // Payload order is scenes, interval, stay duration, double-click flag. The receiver
            // reads these by position.
            var parms = new object[] { scenes, interval, StayDuration, isDoubleClickEvent };
            // Reported as PlaySceneListWpf. The interval, stay duration and flag are boxed into
            // the object[] as float, float and bool.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// Export walk-through video
        /// </summary>
        /// <param name="soList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExportVideoStartWpf(List<SceneObject> soList, string filePath, float interval, float StayDuration, int resolution, int frameRate, Action<bool> callBack = null)
        {
            var scenes = soList.ToArray();
            // Payload order is scenes, path, interval, stay duration, resolution, frame rate. The
            // receiver reads these by position.
            var parms = new object[] { scenes, filePath, interval, StayDuration, resolution, frameRate };
            // Reported as ExportVideoStartWpf. The interval and stay duration are boxed as float,
            // and the resolution and frame rate as int.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// Stop Export Video
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExportVideoStopWpf(Action<bool> callBack = null)
        {
            // Stopping sends no parameters; the method name alone is the command.
            object? parms = null;
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        /// <summary>
        /// Only the first scene in the array is applied. The method returns false even after it has
        /// applied the scene.
        /// </summary>
        public bool UpdateSceneUnity(object parms)
        {
            if (parms != null && parms is object[] arrParms)
            {
                // Accepts a two-element object[] whose first element is a SceneObject[]. The
                // second element is only tested further down, so any value there passes this
                // check.
                if (arrParms.Length == 2 && arrParms[0] is SceneObject[])
                {
                    var sceneObjects = (SceneObject[])arrParms[0];

                    // Set ConfigInfo Value
                    IIAVector3 iIAVector3 = new IIAVector3();
                    // Rotation is passed through GetNumberFloat2 with 1 and center with 3 before
                    // being stored and broadcast.
                    iIAVector3.X = Utilities.Utilities.GetNumberFloat2(sceneObjects[0].ConfigInfo.Rotation.X, 1);
                    iIAVector3.Y = Utilities.Utilities.GetNumberFloat2(sceneObjects[0].ConfigInfo.Rotation.Y, 1);
                    iIAVector3.Z = Utilities.Utilities.GetNumberFloat2(sceneObjects[0].ConfigInfo.Rotation.Z, 1);
                    // Rotation is replaced before Center. Both writes go to the received
                    // SceneObject, which is the same object that is then sent to listeners.
                    sceneObjects[0].ConfigInfo.Rotation = iIAVector3;
                    iIAVector3.X = Utilities.Utilities.GetNumberFloat2(sceneObjects[0].ConfigInfo.Center.X, 3);
                    iIAVector3.Y = Utilities.Utilities.GetNumberFloat2(sceneObjects[0].ConfigInfo.Center.Y, 3);
                    iIAVector3.Z = Utilities.Utilities.GetNumberFloat2(sceneObjects[0].ConfigInfo.Center.Z, 3);
                    sceneObjects[0].ConfigInfo.Center = iIAVector3;

                    // Receiving a scene ends walk-through playback. Editing is re-enabled only if
                    // playback was running.
                    if (SceneWalkThroughPageViewModel.IsAniPlaying)
                    {
                        // The flag is sent as a boxed bool under Send<object, string>, so
                        // ChangeCanEditFlag recipients must be registered for object messages.
                        WeakReferenceMessenger.Default.Send<object, string>(true, MessageToken.ChangeCanEditFlag);
                    }
                    // IsAniPlaying is a static flag, cleared whether or not it was set. A second
                    // scene update in a row therefore sends no further ChangeCanEditFlag message.
                    SceneWalkThroughPageViewModel.IsAniPlaying = false;
                    // Sent as Send<SceneObject, string>, so on StructureUpdateInfo it reaches
                    // recipients registered for SceneObject. The structure updates above use the
                    // object message type on the same token, so they reach recipients registered
                    // for object.
                    WeakReferenceMessenger.Default.Send<SceneObject, string>(sceneObjects[0], MessageToken.StructureUpdateInfo);
                    // The second element is a double-click flag. When it is true, the scene-item
                    // double-click handlers are also notified.
                    if (arrParms[1] is bool && Convert.ToBoolean(arrParms[1]))
                    {
                        // Sent as object, not SceneObject, on SceneItemDoubleClickEvent. After the
                        // type check, Convert.ToBoolean simply returns that bool's value.
                        WeakReferenceMessenger.Default.Send<object, string>(sceneObjects[0], MessageToken.SceneItemDoubleClickEvent);
                    }
                }
            }
            return false;
        }

        public bool PlaySceneChangeUnity(object parms)
        {
            if (parms != null)
            {
                // The 3D view must send a string here, or the cast throws InvalidCastException.
                // Always returns false.
                var tmp = (string)parms;
                // Forwarded as a typed string message on ActivatSceneItem, so only recipients
                // registered for string on that token receive it.
                WeakReferenceMessenger.Default.Send<string, string>(tmp, MessageToken.ActivatSceneItem);
            }
            return false;
        }

        /// <summary>
        /// Progress payloads go out as Send&lt;object[], string&gt;, so ExportVideoCallBack
        /// recipients must be registered for object[]. A null or non-array payload sends nothing.
        /// </summary>
        public bool ExportVideoCallBackUnity(object parms)
        {
            if (parms != null && parms is object[] arrParms)
            {
                // Export progress arrays are forwarded unchanged; the method always returns false.
                WeakReferenceMessenger.Default.Send<object[], string>(arrParms, MessageToken.ExportVideoCallBack);
            }
            return false;
        }

        /// <summary>
        /// Sends [objid, b] as given under the name SceneIsEnabledWpf.
        /// </summary>
        public void SceneIsEnabledWpf(string objid, bool b, Action<bool> callBack = null)
        {
            var parms = new object[] { objid, b };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        public void UpdateFMPLinkPJWPF(string OldDevicePJId, string LinkedDevicePJId, string FMPId, Action<bool> callBack = null)
        {
            // Order is old projector id, linked projector id, FMP id. The receiver reads these by
            // position.
            var parms = new object[] { OldDevicePJId, LinkedDevicePJId, FMPId };
            // Reported as UpdateFMPLinkPJWPF; none of the three ids is checked.
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }
        /// <summary>
        /// Sends [FMPId] alone, unchecked, under the name ClearFMPLinkPJWPF.
        /// </summary>
        public void ClearFMPLinkPJWPF(string FMPId, Action<bool> callBack = null)
        {
            var parms = new object[] { FMPId };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       var value = (bool)objs;
                       callBack?.Invoke(value);
                   }
               }
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ContentAreaReferencePointWpf(string contentid, Action<string[], float[][]> callBack = null)
        {
            // Sends [contentid], unchecked, under the name ContentAreaReferencePointWpf.
            var parms = new object[] { contentid };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   // A null reply is ignored. Otherwise it must be an object array holding a
                   // string[] and a float[][].
                   if (objs != null)
                   {
                       var parms = (object[])objs;
                       // The two reply arrays are cast and passed on as they are; their lengths
                       // are not compared here.
                       callBack?.Invoke((string[])parms[0], (float[][])parms[1]);
                   }
               }
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ContentAreaReferencePointsNxNWpf(string contentid, int xNum, int yNum, Action<object[]> callBack = null)
        {
            // Sends [contentid, xNum, yNum], with the two counts boxed as int. Nothing is checked,
            // so zero or negative counts go out as given.
            var parms = new object[] { contentid, xNum, yNum };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   // Passes the whole reply array through, so its layout is defined by the 3D
                   // view.
                   var parms = (object[])objs;
                   // A null reply casts to null and reaches the callback as null. A reply that is
                   // not an object[] throws at the cast.
                   callBack?.Invoke(parms);
               }
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ContentAreaReferencePointFMPWpf(string contentid, List<PjLocationInformation> pjLocations, Action<int[], float[][]> callBack = null)
        {
            // Sends [contentid, pjLocations], with the list itself, not a copy, as the second
            // element.
            var parms = new object[] { contentid, pjLocations };
            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   var parms = (object[])objs;
                   // The reply must hold an int[] and a float[][], in that order; a null reply
                   // gives the callback nulls.
                   callBack?.Invoke((int[])parms?[0], (float[][])parms?[1]);
               }
            );
        }

        /// <summary>
        /// Handles a combined payload from the other side and passes it on to both the center
        /// listeners and the rotation listeners.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateConfigInfo_CenterAndRotationUnity(object parms)
        {
            if (parms != null && parms is object[] arrParms)
            {
                // Payload is [ids, centers, rotations], all the same non-zero length. Center
                // listeners get this array; rotation listeners get [ids, rotations, centers].
                if (arrParms.Length == 3 && arrParms[0] is string[] strObjIds && arrParms[1] is IIAVector3[] iIAVector3s && arrParms[2] is IIAVector3[] iIAVector3sRotation)
                {
                    if (strObjIds.Length >= 1 && strObjIds.Length == iIAVector3s.Length && strObjIds.Length == iIAVector3sRotation.Length)
                    {
                        for (int i = 0; i < strObjIds.Count(); i++)
                        {
                            string id = strObjIds[i];
                            // GetObject must return a GeneralObject or null for each id. Unknown
                            // ids are skipped while the rest are updated.
                            GeneralObject? gen = (GeneralObject?)MasterDataManager.Default.GetObject(id);
                            if (gen != null)
                            {
                                // Set ConfigInfo Value
                                IIAVector3 centerIIAVector3 = new IIAVector3(iIAVector3s[i].X, iIAVector3s[i].Y, iIAVector3s[i].Z);
                                IIAVector3 rotationIIAVector3 = new IIAVector3(iIAVector3sRotation[i].X, iIAVector3sRotation[i].Y, iIAVector3sRotation[i].Z);
                                gen.ConfigInfo.Center = centerIIAVector3;
                                // Center and Rotation are written together for each object. With a
                                // duplicated id, the later index wins.
                                gen.ConfigInfo.Rotation = rotationIIAVector3;
                            }
                        }
                        WeakReferenceMessenger.Default.Send<object, string>(arrParms, MessageToken.DeviceUpdateConfigInfoCenter);
                        // The rotation message is rebuilt in [ids, rotations, centers] order, the
                        // layout UpdateConfigInfo_RotationUnity broadcasts, so rotation listeners
                        // see one layout whichever handler sent it.
                        WeakReferenceMessenger.Default.Send<object, string>(new object[] { strObjIds, iIAVector3sRotation, iIAVector3s }, MessageToken.DeviceUpdateConfigInfoRotation);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// List Displayed Center Pivot Calculated Rotation
        /// </summary>
        /// <param name="iIAVector3"></param>
        /// <param name="callBack"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CalcCenteredRotationWpf(string objId, CenteredRotationObject centeredRotation, Action<bool> callBack = null)
        {
            // Only null is rejected; an empty id is still sent.
            if (objId == null || centeredRotation == null)
            {
                callBack?.Invoke(false);
                return;
            }

            // The payload is [objId, centeredRotation], reported as CalcCenteredRotationWpf. The
            // reply handler below looks for [string id, IIAVector3 center, IIAVector3 rotation].
            object parms = new object[] { objId, centeredRotation };

            ShareMemoryManager.Instance.CallRemoteMethod(
               GetType().Name,
               MethodBase.GetCurrentMethod()!.Name,
               parms,
               objs =>
               {
                   if (objs != null)
                   {
                       // This repeats the outer null test; only the array type check adds
                       // anything.
                       if (objs != null && objs is object[] arrParms)
                       {
                           // For example, a reply of an id string, center (1, 2, 3) and rotation
                           // (0, 90, 0) writes that center and rotation to the stored object and
                           // broadcasts both. A reply with two elements skips this block.
                           if (arrParms.Length == 3 && arrParms[0] is string strObjId && arrParms[1] is IIAVector3 iiaVector3CenterAfterCalc && arrParms[2] is IIAVector3 iiaVector3RotationAfterCalc)
                           {
                               // The id used here comes from the reply, not from the objId this
                               // call sent.
                               GeneralObject? gen = (GeneralObject?)MasterDataManager.Default.GetObject(strObjId);
                               if (gen != null)
                               {
                                   // Set ConfigInfo Value
                                   IIAVector3 CenterAfterCalcIIAVector3 = new IIAVector3(iiaVector3CenterAfterCalc.X, iiaVector3CenterAfterCalc.Y, iiaVector3CenterAfterCalc.Z);
                                   IIAVector3 RotationAfterCalcIIAVector3 = new IIAVector3(iiaVector3RotationAfterCalc.X, iiaVector3RotationAfterCalc.Y, iiaVector3RotationAfterCalc.Z);
                                   gen.ConfigInfo.Center = CenterAfterCalcIIAVector3;
                                   gen.ConfigInfo.Rotation = RotationAfterCalcIIAVector3;
                               }
                               // Sends the same payload shapes as the *Unity handlers, so
                               // listeners on these tokens see a familiar layout. The rotation
                               // message carries three arrays, like the one from
                               // UpdateConfigInfo_RotationUnity.
                               WeakReferenceMessenger.Default.Send<object, string>(new object[] { new string[] { strObjId }, new IIAVector3[] { iiaVector3CenterAfterCalc } }, MessageToken.DeviceUpdateConfigInfoCenter);
                               WeakReferenceMessenger.Default.Send<object, string>(new object[] { new string[] { strObjId }, new IIAVector3[] { iiaVector3RotationAfterCalc }, new IIAVector3[] { iiaVector3CenterAfterCalc } }, MessageToken.DeviceUpdateConfigInfoRotation);
                           }
                           // Reports true whenever the reply is an object array, even if its shape
                           // did not match or the object was not found.
                           callBack?.Invoke(true);
                       }
                       else
                       {
                           // A non-null reply that is not an object[] reports false.
                           callBack?.Invoke(false);
                       }
                   }
                   else
                   {
                       callBack?.Invoke(false);
                   }
               }
            );
        }
        #endregion
        #endregion
    }
}
