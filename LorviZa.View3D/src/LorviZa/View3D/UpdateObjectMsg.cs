/*
 * Carries changes between the 3D view and a host application over ShareMemoryManager. Methods
 * ending in Wpf take a host payload as object, most often an object[] whose arrays pair up by
 * index. They look up entities through EntityManager.Instance, apply the change, and return a bool
 * or a reply object, with false or null when the payload has the wrong shape. Methods ending in
 * Unity pack the view's current values and send them with CallRemoteMethod, and several of them
 * apply or roll back those values in the reply callback. Those senders each use one boolean gate,
 * so during a drag only one request of that kind is outstanding, while a non-drag call always goes
 * out and makes late drag replies be ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using LorviZa.Model;
using LorviZa.ShareMemoryLib;
using GarvoLio.Data;
using System.Runtime.CompilerServices;


namespace LorviZa.View3D
{
    /// <summary>
    /// The only state is the seven gate fields below, and the reply callbacks read and write them
    /// through this instance. Gating therefore holds only when one instance does both the sending
    /// and the reply handling for a kind.
    /// </summary>
    public class UpdateObjectMsg
    {
        /// <summary>
        /// True when no drag-time center request is outstanding. A drag call sends only while this
        /// is true and sets it to false. Its reply, or any non-drag call, sets it back to true.
        /// </summary>
        private bool isCenterBack = true;
        /// <summary>
        /// Gate for UpdateConfigInfo_RotationUnity, following the same rules as isCenterBack.
        /// </summary>
        private bool isRotationBack = true;
        /// <summary>
        /// Gate for UpdateConfigInfo_ScaleUnity, following the same rules as isCenterBack.
        /// </summary>
        private bool isScaleBack = true;
        /// <summary>
        /// Gate for UpdateConfigInfo_CircleUnity, following the same rules as isCenterBack.
        /// </summary>
        private bool isCircleBack = true;
        /// <summary>
        /// Gate for UpdateConfigInfo_RectUnity, following the same rules as isCenterBack.
        /// </summary>
        private bool isRectBack = true;
        /// <summary>
        /// Gate for UpdateStructurePrefabUnity; its reply only reopens the gate and refreshes
        /// nothing.
        /// </summary>
        private bool isStructurePrefabBack = true;
        /// <summary>
        /// Gate for UpdateSceneUnity, used in the same way as the other gates.
        /// </summary>
        private bool isSceneCameraBack = true;

        /// <summary>
        /// wpfのCenter変更通知を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object UpdateConfigInfo_CenterWpf(object daties)
        {
            // Any payload other than an object[] falls through to false. The host gets a boxed
            // bool either way, because the return type is object.
            if (daties != null && daties is object[])
            {
                var datas = (object[])daties;
                if (datas.Length == 2)
                {
                    // Both elements are cast without a type test, so the host must send a string[]
                    // of ids and then an IIAVector3[] of centers. Other element types throw
                    // instead of giving false.
                    var objIds = (string[])datas[0];
                    var centers = (IIAVector3[])datas[1];
                    bool isOk = true;
                    // The entity array is paired with centers by position, so entity i takes
                    // centers[i].
                    var baseEntities = EntityManager.Instance.Get(objIds);
                    // A length mismatch rejects the whole batch: no entity is moved and false is
                    // returned.
                    if (baseEntities != null && baseEntities.Length == centers.Length)
                    {
                        for (int i = 0; i < baseEntities.Length; i++)
                        {
                            // Entities that are not TransformEntity are skipped and leave isOk
                            // unchanged.
                            if (baseEntities[i] is TransformEntity)
                            {
                                // The refresh call sits before && isOk, so every entity is
                                // refreshed even after an earlier failure. For results true,
                                // false, true, all three calls run and isOk ends false.
                                isOk = (((TransformEntity)baseEntities[i]).RefreshCenter(centers[i], true)) && isOk;
                            }
                        }
                        return isOk;
                    }
                }
            }
            // An object[] whose length is not two also ends here.
            return false;
        }
        /// <summary>
        /// wpfのRotation変更通知を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object UpdateConfigInfo_RotationWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var datas = (object[])daties;
                if (datas.Length == 2)
                {
                    var objIds = (string[])datas[0];
                    // The payload has the same shape as in the center handler, with rotations in
                    // place of centers.
                    var rotations = (IIAVector3[])datas[1];
                    bool isOk = true;
                    var baseEntities = EntityManager.Instance.Get(objIds);
                    // A length mismatch rejects the batch before any rotation is applied.
                    if (baseEntities != null && baseEntities.Length == rotations.Length)
                    {
                        for (int i = 0; i < baseEntities.Length; i++)
                        {
                            if (baseEntities[i] is TransformEntity)
                            {
                                // Each rotation is applied even after a failure, because the call
                                // comes before && isOk and is never short-circuited.
                                isOk = (((TransformEntity)baseEntities[i]).RefreshRotation(rotations[i], true)) && isOk;
                            }
                        }
                        return isOk;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// wpfのCenterとRotation一括変更通知を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object UpdateConfigInfo_CenterRotationWpf(object daties)
        {
            // Payload { string[] objIds, IIAVector3[] centers, IIAVector3[] rotations }, aligned by
            // index, with the same rules as the center and rotation handlers.
            if (daties != null && daties is object[])
            {
                var datas = (object[])daties;
                // Three elements are required here, unlike the two of the single-value handlers.
                if (datas.Length == 3)
                {
                    var objIds = (string[])datas[0];
                    var centers = (IIAVector3[])datas[1];
                    var rotations = (IIAVector3[])datas[2];
                    bool isOk = true;
                    var baseEntities = EntityManager.Instance.Get(objIds);
                    // Both value arrays must match the entity count; otherwise nothing changes and
                    // false is returned.
                    if (baseEntities != null && baseEntities.Length == centers.Length && baseEntities.Length == rotations.Length)
                    {
                        for (int i = 0; i < baseEntities.Length; i++)
                        {
                            if (baseEntities[i] is TransformEntity)
                            {
                                // For each entity the center is applied before the rotation. Both
                                // calls run whatever came before, and either one failing makes the
                                // reply false.
                                isOk = (((TransformEntity)baseEntities[i]).RefreshCenter(centers[i], true)) && isOk;
                                isOk = (((TransformEntity)baseEntities[i]).RefreshRotation(rotations[i], true)) && isOk;
                            }
                        }
                        return isOk;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// wpfからの中心位置と姿勢の問い合わせ
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object SelectConfigInfo_CenterRotationWpf(object daties)
        {
            // The payload is the id array; the reply is { ids, centers, rotations } of the
            // entities that have a transform, in the shape the Unity senders use. Anything else
            // gets null, which the host reads as nothing found.
            if (daties != null && daties is string[])
            {
                // OfType drops entities of other types and any null entries, so the reply can hold
                // fewer items than were asked for. The returned ids tell the host which ones came
                // back.
                TransformEntity[] transformEntities = EntityManager.Instance.Get((string[])daties).OfType<TransformEntity>().ToArray();
                // All three arrays come from the same filtered array, so index i in each refers to
                // the same entity.
                string[] objIdArray = transformEntities.Select(entity => entity.objId).ToArray();
                IIAVector3[] centerArray = transformEntities.Select(entity => entity.Center).ToArray();
                IIAVector3[] rotationArray = transformEntities.Select(entity => entity.Rotation).ToArray();
                return new object[] { objIdArray, centerArray, rotationArray };
            }
            // A payload that is not a string[] gets null here, not false as in the update
            // handlers.
            return null;
        }
        /// <summary>
        /// wpfからの中心回転計算
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object CalcCenteredRotationWpf(object daties)
        {
            // Payload { string objId, CenteredRotationObject }. The entity's present center and
            // rotation are turned about the given center; the reply is { objId, center, rotation },
            // which the host stores and then sends back as the object's new center and rotation.
            if (daties != null && daties is object[])
            {
                var datas = (object[])daties;
                // Unlike the update handlers, both element types are tested before casting, so a
                // malformed payload returns false instead of throwing.
                if (datas.Length == 2 && datas[0] is string && datas[1] is CenteredRotationObject)
                {
                    string objId = (string)datas[0];
                    // An unknown id, or an entity without a transform, falls through to false.
                    if (EntityManager.Instance.Get(objId) is TransformEntity transformEntity)
                    {
                        // This method does not apply the result to the entity. result[0] and
                        // result[1] go out as the reply's center and rotation, as the order of the
                        // reply shows.
                        IIAVector3[] result = CalcTranform.CalcCenterAndRotation((CenteredRotationObject)datas[1], transformEntity.Center, transformEntity.Rotation);
                        return new object[] { objId, result[0], result[1] };
                    }
                }
            }
            // A miss returns false rather than null, so the host must test the reply's type.
            return false;
        }
        /// <summary>
        /// 2Dカメラメモ　クリック連携
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object DeviceDoubleClickQuadWpf(object daties)
        {
            // Payload { ViewPortType, string objId }: frames that object, or every object when the
            // id is empty, in the flat views and, when the layout shows it, the 3D view.
            if (daties != null && daties is object[])
            {
                var datas = (object[])daties;
                // Both element types are tested before any cast, so a malformed payload gives
                // false.
                if (datas.Length == 2 && datas[0] is ViewPortType && datas[1] is string)
                {
                    var viewPortType = (ViewPortType)datas[0];
                    var objId = (string)datas[1];
                    // A null or empty id selects every entity in EntityList; otherwise a
                    // one-element id array is looked up.
                    BaseEntity[] targets = string.IsNullOrEmpty(objId) ? EntityManager.Instance.EntityList.ToArray() : EntityManager.Instance.Get(new string[] { objId });
                    // Only entities that have a gameObject contribute transforms to the 3D focus.
                    var transforms = targets.Where(entity => entity.gameObject != null).Select(entity => entity.gameObject.transform).ToArray();
                    // With no transforms there is nothing to frame and false is returned, for
                    // example when the single id names an entity without a gameObject.
                    if (transforms.Length > 0)
                    {
                        // ViewportManager frames the whole target list, including entities without
                        // a gameObject, and it does so for every viewport type.
                        ViewportManager.Instance.Frame(targets);
                        // The 3D view is focused only for the View3D and ThreeViews layouts.
                        if (viewPortType == ViewPortType.View3D || viewPortType == ViewPortType.ThreeViews)
                        {
                            ViewManager.Instance.RuntimeSceneComponent?.Focus(transforms);
                        }
                        // True is returned even when RuntimeSceneComponent is null and no 3D focus
                        // took place.
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// wpfのScale変更通知を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object UpdateConfigInfo_ScaleWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var datas = (object[])daties;
                if(datas.Length == 2)
                {
                    var objIds = (string[])datas[0];
                    // The payload has the same shape as in the center handler, with scales in
                    // place of centers.
                    var scales = (IIAVector3[])datas[1];
                    bool isOk = true;
                    var baseEntities = EntityManager.Instance.Get(objIds);
                    // A length mismatch rejects the batch before any scale is applied.
                    if (baseEntities != null && baseEntities.Length == scales.Length)
                    {
                        for (int i = 0; i < baseEntities.Length; i++)
                        {
                            if (baseEntities[i] is TransformEntity)
                            {
                                // Every scale is applied regardless of earlier results, and one
                                // failure makes the reply false.
                                isOk = (((TransformEntity)baseEntities[i]).RefreshScale(scales[i], true)) && isOk;
                            }
                        }
                        return isOk;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// wpfのInner/Outer状態変更通知を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public bool UpdateConfigInfo_InnerOuterWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var datas = (object[])daties;
                if (datas.Length == 2)
                {
                    var objIds = (string[])datas[0];
                    // The second element is a bool[] of inner/outer states, one for each id.
                    var innerOuterArray = (bool[])datas[1];
                    bool isOk = true;
                    var baseEntities = EntityManager.Instance.Get(objIds);
                    // The lengths must match; otherwise no entity is switched.
                    if (baseEntities != null && baseEntities.Length == innerOuterArray.Length)
                    {
                        for (int i = 0; i < baseEntities.Length; i++)
                        {
                            // Only ContentsOutlineSimEntity instances are switched; other entities
                            // are skipped without affecting the result.
                            if (baseEntities[i] is ContentsOutlineSimEntity)
                            {
                                // The switch is called before && isOk, so every entity is switched
                                // even after a failure.
                                isOk = (((ContentsOutlineSimEntity)baseEntities[i]).SwitchInnerOuter(innerOuterArray[i])) && isOk;
                            }
                        }
                        return isOk;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// wpfのFlat/Circle状態変更通知を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public bool UpdateConfigInfo_FlatCircleWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var datas = (object[])daties;
                if (datas.Length == 2)
                {
                    var objIds = (string[])datas[0];
                    // The second element is a ContentsOutlineSimObject[] holding one flat/circle
                    // setting for each entity position.
                    var flatCircleArray = (ContentsOutlineSimObject[])datas[1];
                    bool isOk = true;
                    var baseEntities = EntityManager.Instance.Get(objIds);
                    // Only a null entity array is rejected here. Because flatCircleArray is
                    // indexed by entity position, it must hold at least as many entries as Get
                    // returns.
                    if (baseEntities != null)
                    {
                        for (int i = 0; i < baseEntities.Length; i++)
                        {
                            if (baseEntities[i] is ContentsOutlineSimEntity)
                            {
                                isOk = (((ContentsOutlineSimEntity)baseEntities[i]).SwitchFlatCircle(flatCircleArray[i])) && isOk;
                            }
                        }
                        return isOk;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 端末から位置情報更新通知メッセージ
        /// </summary>
        /// <param name="transformEntities"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_CenterUnity(TransformEntity[] transformEntities, bool isDraging = true)
        {
            // A null array sends nothing and leaves the gate as it was.
            if (transformEntities != null)
            {
                // This is the same as !isDraging || isCenterBack. A non-drag call always sends,
                // and a drag call sends only when no drag request is outstanding; drag moves made
                // in between are dropped, not queued.
                if ((isDraging && isCenterBack) || (!isDraging))
                {
                    // The id and center arrays are built now and captured by the callback. A
                    // successful reply therefore applies these arrays, which pair by index with
                    // transformEntities.
                    string[] objIdArray = transformEntities.Select(entity => entity.objId).ToArray();
                    IIAVector3[] centerArray = transformEntities.Select(entity => entity.Center).ToArray();
                    var param =new object[] { objIdArray, centerArray };
                    // A drag call closes the gate until its reply arrives. A non-drag call opens
                    // it, which marks any earlier drag reply still in flight as stale.
                    isCenterBack = !isDraging;
                    bool isDrag = isDraging; //呼び出し時点の値を保持
                    // The payload is { ids, centers }. The callback receives the host's reply
                    // object, which is read below as a bool.
                    ShareMemoryManager.Instance.CallRemoteMethod(param, result =>
                                                                        {
                                                                            // This is the same as !isDrag || !isCenterBack.
                                                                            // Example: drag A is sent and the gate closes, two
                                                                            // more drag moves are dropped, then final call F is
                                                                            // sent and the gate opens. A's reply finds the gate
                                                                            // open and is ignored, while F's reply is applied.
                                                                            if (!isDrag || (isDrag && !isCenterBack)) 
                                                                            {
                                                                                for (int i = 0; i < transformEntities.Length; i++)
                                                                                {
                                                                                    // The reply must be a boxed bool. True commits the
                                                                                    // sent center; false calls the RefreshCenter
                                                                                    // overload that takes no value.
                                                                                    if ((bool)result)
                                                                                    {
                                                                                        // The second argument is false for drag replies and
                                                                                        // true for the reply to a non-drag call.
                                                                                        transformEntities[i].RefreshCenter(centerArray[i], !isDrag);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        transformEntities[i].RefreshCenter(!isDrag);
                                                                                    }
                                                                                }
                                                                                // Reopening the gate lets the next drag move send.
                                                                                isCenterBack = true;
                                                                            }
                                                                        });
                }
            }

        }
        /// <summary>
        /// 端末から姿勢情報更新通知メッセージ
        /// </summary>
        /// <param name="transformEntities"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_RotationUnity(TransformEntity[] transformEntities, bool isDraging = true)
        {
            if (transformEntities != null)
            {
                // The same gating as the center sender, on isRotationBack.
                if ((isDraging && isRotationBack) || (!isDraging))
                {
                    string[] objIdArray = transformEntities.Select(entity => entity.objId).ToArray();
                    IIAVector3[] rotationArray = transformEntities.Select(entity => entity.Rotation).ToArray();
                    IIAVector3[] centerArray = transformEntities.Select(entity => entity.Center).ToArray();
                    // The host stores each object's rotation with its center, which a rotation
                    // about the handle's pivot moves too.
                    var param = new object[] { objIdArray, rotationArray, centerArray };
                    // A drag call closes the gate and a non-drag call opens it, so drag replies
                    // still in flight become stale.
                    isRotationBack = !isDraging;
                    bool isDrag = isDraging; //呼び出し時点の値を保持
                    ShareMemoryManager.Instance.CallRemoteMethod(param, result =>
                                                                        {
                                                                            // A drag reply is ignored if a non-drag call has
                                                                            // reopened the gate since it was sent.
                                                                            if (!isDrag || (isDrag && !isRotationBack)) 
                                                                            {
                                                                                for (int i = 0; i < transformEntities.Length; i++)
                                                                                {
                                                                                    // On success each entity gets its sent rotation. The
                                                                                    // sent centers travel only to the host and are not
                                                                                    // applied here.
                                                                                    if ((bool)result)
                                                                                    {
                                                                                        transformEntities[i].RefreshRotation(rotationArray[i], !isDrag);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        transformEntities[i].RefreshRotation(!isDrag);
                                                                                    }
                                                                                }
                                                                                // Reopening the gate lets the next drag rotation
                                                                                // send.
                                                                                isRotationBack = true;
                                                                            }
                                                                        });
                }
            }
        }
        /// <summary>
        /// 端末から拡大縮小情報更新通知メッセージ
        /// </summary>
        /// <param name="transformEntities"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_ScaleUnity(TransformEntity[] transformEntities, bool isDraging = true)
        {
            if (transformEntities != null)
            {
                // The same gating as the center sender, on isScaleBack.
                if ((isDraging && isScaleBack) || (!isDraging))
                {
                    string[] objIdArray = transformEntities.Select(entity => entity.objId).ToArray();
                    IIAVector3[] scaleArray = transformEntities.Select(entity => entity.Scale).ToArray();
                    // The payload is { ids, scales }, paired by index.
                    var param = new object[] { objIdArray, scaleArray };
                    isScaleBack = !isDraging;
                    bool isDrag = isDraging; //呼び出し時点の値を保持
                    ShareMemoryManager.Instance.CallRemoteMethod(param, result =>
                                                                        {
                                                                            if (!isDrag || (isDrag && !isScaleBack)) 
                                                                            {
                                                                                for (int i = 0; i < transformEntities.Length; i++)
                                                                                {
                                                                                    if ((bool)result)
                                                                                    {
                                                                                        // The flag argument follows the same rule as for
                                                                                        // centers: false for drag replies, true for the
                                                                                        // reply to a non-drag call.
                                                                                        transformEntities[i].RefreshScale(scaleArray[i], !isDrag);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        transformEntities[i].RefreshScale(!isDrag);
                                                                                    }
                                                                                }
                                                                                // Reopening the gate lets the next drag scale send.
                                                                                isScaleBack = true;
                                                                            }

                                                                        });
                }
            }
        }

        /// <summary>
        /// 端末から半円情報更新通知メッセージ
        /// </summary>
        /// <param name="transformEntities"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_CircleUnity(TransformEntity[] transformEntities, bool isDraging = true)
        {
            if (transformEntities != null)
            {
                if ((isDraging && isCircleBack) || (!isDraging))
                {
                    string[] objIdArray = transformEntities.Select(entity => entity.objId).ToArray();
                    // Every entity is cast to ContentsOutlineSimEntity, so the array may hold only
                    // those. The three float arrays carry height, radius and angle for each index.
                    float[] locationArray = transformEntities.Select(entity => ((ContentsOutlineSimEntity)entity).Sim_Transform_CircleHeight).ToArray();
                    float[] radiusArray = transformEntities.Select(entity => ((ContentsOutlineSimEntity)entity).Sim_Transform_CircleRadius).ToArray();
                    float[] angleArray = transformEntities.Select(entity => ((ContentsOutlineSimEntity)entity).Sim_Transform_CircleAngle).ToArray();
                    // The payload { ids, heights, radii, angles } has the same shape that
                    // UpdateConfigInfo_CircleWpf unpacks.
                    var param = new object[] { objIdArray, locationArray, radiusArray, angleArray };
                    bool isDrag = isDraging; //呼び出し時点の値を保持
                    // Here the gate is set after isDraging is copied, the reverse of the other
                    // senders. Neither step reads the other, so the order has no effect.
                    isCircleBack = !isDraging;
                    ShareMemoryManager.Instance.CallRemoteMethod(param, result =>
                                                                        {
                                                                            if (!isDrag || (isDrag && !isCircleBack)) 
                                                                            {
                                                                                for (int i = 0; i < transformEntities.Length; i++)
                                                                                {
                                                                                    // The sent values are not passed back in; only the
                                                                                    // reply's bool is forwarded to
                                                                                    // RefreshContentAreaCircle.
                                                                                    if ((bool)result)
                                                                                    {
                                                                                        ((ContentsOutlineSimEntity)transformEntities[i]).RefreshContentAreaCircle(true);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        ((ContentsOutlineSimEntity)transformEntities[i]).RefreshContentAreaCircle(false);
                                                                                    }
                                                                                }
                                                                                // Reopening the gate lets the next drag circle edit
                                                                                // send.
                                                                                isCircleBack = true;
                                                                            }
                                                                        });
                }
            }
        }
        /// <summary>
        /// wpfのCircle変更通知を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object UpdateConfigInfo_CircleWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var datas = (object[])daties;
                // Four elements are required: the ids and then three float arrays.
                if (datas.Length == 4)
                {
                    var objIds = (string[])datas[0];
                    var locationArray = (float[])datas[1];
                    var radiusArray = (float[])datas[2];
                    var angleArray = (float[])datas[3];
                    bool isOk = true;
                    var baseEntities = EntityManager.Instance.Get(objIds);
                    // All three float arrays must match the entity count; otherwise no circle
                    // changes.
                    if (baseEntities != null && baseEntities.Length == locationArray.Length
                                             && baseEntities.Length == radiusArray.Length
                                             && baseEntities.Length == angleArray.Length)
                    {
                        for (int i = 0; i < baseEntities.Length; i++)
                        {
                            if (baseEntities[i] is ContentsOutlineSimEntity)
                            {
                                // The height, radius and angle for entity i are taken from index i
                                // of each array.
                                isOk = (((ContentsOutlineSimEntity)baseEntities[i]).RefreshContentAreaCircle(locationArray[i], radiusArray[i], angleArray[i])) && isOk;
                            }
                        }
                        return isOk;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 端末から四角情報更新通知メッセージ
        /// </summary>
        /// <param name="transformEntities"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateConfigInfo_RectUnity(TransformEntity[] transformEntities, bool isDraging = true)
        {
            if (transformEntities != null)
            {
                // The same gating as the center sender, on isRectBack.
                if ((isDraging && isRectBack) || (!isDraging))
                {
                    string[] objIdArray = transformEntities.Select(entity => entity.objId).ToArray();
                    IIAVector3[] centerArray = transformEntities.Select(entity => entity.Center).ToArray();
                    IIAVector3[] scaleArray = transformEntities.Select(entity => entity.Scale).ToArray();
                    // A rectangle change is sent as both center and scale for each object.
                    var param = new object[] { objIdArray, centerArray, scaleArray };
                    isRectBack = !isDraging;
                    bool isDrag = isDraging; //呼び出し時点の値を保持
                    ShareMemoryManager.Instance.CallRemoteMethod(param, result =>
                                                                        {
                                                                            if (!isDrag || (isDrag && !isRectBack)) 
                                                                            {
                                                                                for (int i = 0; i < transformEntities.Length; i++)
                                                                                {
                                                                                    if ((bool)result)
                                                                                    {
                                                                                        // The center is refreshed before the scale, and both
                                                                                        // use the same flag.
                                                                                        transformEntities[i].RefreshCenter(centerArray[i], !isDrag);
                                                                                        transformEntities[i].RefreshScale(scaleArray[i], !isDrag);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // On failure, both overloads that take no value are
                                                                                        // called.
                                                                                        transformEntities[i].RefreshCenter(!isDrag);
                                                                                        transformEntities[i].RefreshScale(!isDrag);
                                                                                    }
                                                                                }
                                                                                // Reopening the gate lets the next drag rectangle
                                                                                // edit send.
                                                                                isRectBack = true;
                                                                            }
                                                                        });
                }
            }
        }

        #region エンティティ座標変化
        /// <summary>
        /// 端末からエンティティ座標情報更新通知メッセージ
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="CoordinatePosArray"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateStage_UserCoordinateUnity(BaseEntity[] entities, Vector3[] CoordinatePosArray, System.Action callback = null)
        {
            // A null or mismatched pair of arrays sends nothing, and callback is never invoked.
            if (entities != null && CoordinatePosArray != null && entities.Length == CoordinatePosArray.Length)
            {
                // objIdArray, locationArray and entities stay aligned by index for the reply
                // handling.
                var objIdArray = entities.Select(obj => obj.objId).ToArray();
                var locationArray = new IIAVector3[CoordinatePosArray.Length];
                //配列内の座標変換
                for (int i = 0; i < CoordinatePosArray.Length; i++)
                {
                    locationArray[i] = new IIAVector3(CoordinatePosArray[i].x, CoordinatePosArray[i].y, CoordinatePosArray[i].z);
                }
                var param = new object[] { objIdArray, locationArray };
                // No gate applies here, so every call is sent and every reply is handled.
                ShareMemoryManager.Instance.CallRemoteMethod(param, result =>
                {
                    for (int i = 0; i < entities.Length; i++)
                    {
                        // Every entity must be a StageEntity whose data is a StageObject, or the
                        // casts in the success branch throw.
                        if ((bool)result)
                        {
                            ((StageObject)((StageEntity)entities[i]).data).UserCoordinate = new IIAVector3(CoordinatePosArray[i].x, CoordinatePosArray[i].y, CoordinatePosArray[i].z);
                            // callback runs once for each entity on success, so a batch of three
                            // entities invokes it three times.
                            callback?.Invoke();
                        }
                        else
                        {
                            entities[i].RefreshEntity(null);//失敗した場合、初期状態に戻す
                        }
                    }



                });
            }
        }
        #endregion

        #region 構造物Prefab変化
        /// <summary>
        /// 構造物Prefab情報更新通知メッセージ(Wpf -> unity)
        /// </summary>
        /// <param name="prefabData"></param>
        /// <returns></returns>
        public object UpdateStructurePrefabWpf(object prefabData)
        {
            if (prefabData != null && prefabData is object[])
            {
                var datas = (object[])prefabData;
                // Exactly two elements are required: the ids and the prefab data.
                if (datas.Length == 2)
                {
                    var objIdArray = (string[])datas[0];
                    // prefabArray is paired with the entities by index.
                    var prefabArray = (StructurePrefabBase[])datas[1];
                    bool isOk = true;
                    var baseEntities = EntityManager.Instance.Get(objIdArray);
                    // A length mismatch rejects the batch before any structure is updated.
                    if (baseEntities != null && baseEntities.Length == prefabArray.Length)
                    {
                        for (int i = 0; i < baseEntities.Length; i++)
                        {
                            // Null slots and entities other than StructureEntity are skipped and
                            // do not affect the result.
                            if (baseEntities[i] != null && baseEntities[i] is StructureEntity)
                            {
                                var structureEntity = (StructureEntity)baseEntities[i];
                                // A StructureProperties element updates properties; any other
                                // StructurePrefabBase updates the mesh.
                                if (prefabArray[i] is StructureProperties)
                                {
                                    // The update runs before && isOk, so later items still apply
                                    // after a failure.
                                    isOk = structureEntity.UpdateProperties(prefabArray[i]) && isOk;
                                }
                                else
                                {
                                    isOk = structureEntity.UpdatePrefabUnityMesh(prefabArray[i]) && isOk;
                                }
                            }
                        }
                        return isOk;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 端末から構造物Prefab情報更新通知メッセージ(Unity -> wpf)
        /// </summary>
        /// <param name="objIDArray"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateStructurePrefabUnity(string[] objIDArray, StructurePrefabBase[] prefabDataArray, bool isDraging = true)
        {
            // The ids and prefab data must both be non-null and of equal length, or nothing is
            // sent.
            if (objIDArray != null && prefabDataArray != null && objIDArray.Length == prefabDataArray.Length)
            {
                // The same gating as the transform senders, on isStructurePrefabBack.
                if ((isDraging && isStructurePrefabBack) || (!isDraging))
                {
                    // The arrays are sent as given. Unlike the transform senders, no entity is
                    // refreshed from the reply.
                    var param = new object[] { objIDArray, prefabDataArray };
                    isStructurePrefabBack = !isDraging;
                    bool isDrag = isDraging; //呼び出し時点の値を保持
                    ShareMemoryManager.Instance.CallRemoteMethod(param, result =>
                                                                        {
                                                                            // A current reply only resets the gate; a stale drag
                                                                            // reply leaves it alone.
                                                                            if (!isDrag || (isDrag && !isStructurePrefabBack)) 
                                                                            {
                                                                                _ = (bool)result;
                                                                                isStructurePrefabBack = true;
                                                                            }
                                                                        });
                }
            }
        }
        #endregion
        #region カメラ変化
        /// <summary>
        /// wpfのカメラの位置を一括変更通知を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object UpdateCameraCenterWpf(object daties)
        {
            if (daties != null &&  daties is IIAVector3)
            {
                // The host's IIAVector3 is copied component by component into a UnityEngine
                // Vector3.
                IIAVector3 center = (IIAVector3)daties;
                var position = new Vector3(center.X, center.Y, center.Z);
                // With no RuntimeSceneComponent the camera does not move, yet true is still
                // returned.
                ViewManager.Instance.RuntimeSceneComponent?.SetPosition(position);

                return true;
            }
            return false;
        }
        /// <summary>
        /// wpfのカメラの姿勢を一括変更通知を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object UpdateCameraRotationWpf(object daties)
        {
            if (daties != null && daties is IIAVector3)
            {
                IIAVector3 euler = (IIAVector3)daties;
                // The three components are passed to SetRotition as Euler angles.
                Vector3 rotition = new Vector3(euler.X, euler.Y, euler.Z);
                ViewManager.Instance.RuntimeSceneComponent?.SetRotition(rotition);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 端末からのカメラ位置通知メッセージ
        /// </summary>
        /// <param name="center"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateCameraCenterUnity(Vector3 center)
        {
            // The position goes out boxed as an IIAVector3. There is no gate, so every call is
            // sent, and the reply is ignored.
            object param = new IIAVector3(center.x, center.y, center.z);
            ShareMemoryManager.Instance.CallRemoteMethod(param, result => { });
        }
        /// <summary>
        /// 端末からのカメラ姿勢通知メッセージ
        /// </summary>
        /// <param name="rotation"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateCameraRotationUnity(Quaternion rotation)
        {
            // The value sent is whatever iiaEularAngles returns for the quaternion. There is no
            // gate, and the reply is ignored.
            object param = rotation.iiaEularAngles();
            ShareMemoryManager.Instance.CallRemoteMethod(param, result => { });
        }
        #endregion

        #region Stage更新メッセージ
        /// <summary>
        /// wpfのStage通知情報を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object UpdateStageWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                // The payload is cast to StageObject[], and each object's ObjId drives the lookup.
                var stageObj = (StageObject[])daties;
                bool isOk = true;
                var stageEntitys = EntityManager.Instance.Get(stageObj.Select(obj => obj.ObjId).ToArray());
                if (stageEntitys != null)
                {
                    // Entity i is refreshed from stageObj[i], so this relies on Get returning one
                    // entity for each id, in id order.
                    for (int i = 0; i < stageEntitys.Length; i++)
                    {
                        stageEntitys[i].RefreshEntity(stageObj[i]);
                    }
                    // True is returned once Get yields an array, whatever each refresh did.
                    return isOk;
                }
            }
            return false;
        }
        /// <summary>
        /// wpfのカメラ通知情報を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object UpdateCameraWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var cameraObj = (CameraObject[])daties;
                bool isOk = true;
                // Each CameraObject's ObjId finds its entity, and entity i is refreshed from
                // cameraObj[i].
                var cameraEntitys = EntityManager.Instance.Get(cameraObj.Select(obj => obj.ObjId).ToArray());
                if (cameraEntitys != null)
                {
                    for (int i = 0; i < cameraEntitys.Length; i++)
                    {
                        ((CameraEntity)cameraEntitys[i]).RefreshEntityWithoutProperty(cameraObj[i]);
                    }
                    // This handler refreshes the camera without its properties;
                    // UpdateCameraPropertWpf applies them and replies with pointers.
                    return isOk;
                }
            }
            return false;
        }
        /// <summary>
        /// wpfのカメラプロパティ通知情報を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object UpdateCameraPropertWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var cameraObj = (CameraObject[])daties;
                // The entity array drives both the refresh loop and the reply's id list.
                var cameraEntitys = EntityManager.Instance.Get(cameraObj.Select(obj => obj.ObjId).ToArray());
                var cameraIds = cameraEntitys.Select(entity => entity.objId).ToArray();
                // There is one native pointer slot for each camera entity, filled in the same
                // order as cameraIds.
                var nativeSrcPtrList = new nint[cameraEntitys.Length];
                if (cameraEntitys != null)
                {
                    for (int i = 0; i < cameraEntitys.Length; i++)
                    {
                        // The full refresh runs before Receiver is read, so the pointer reported
                        // is the one left after the refresh. Every entity here must be a
                        // CameraEntity for the cast to succeed.
                        cameraEntitys[i].RefreshEntity(cameraObj[i]);
                        nativeSrcPtrList[i] = ((CameraEntity)cameraEntitys[i]).Receiver;
                    }
                    //常に応答する方式
                    return new object[]{cameraIds, nativeSrcPtrList};
                }
            }
            return false;
        }
        /// <summary>
        /// wpfのDeviceList3Dシミュレータ通知情報を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object UpdateDeviceList3DSimulatorWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var deviceList3DSimulatorObjArray = (DeviceList3DSimulatorObject[])daties;
                // An empty array gives false.
                if (deviceList3DSimulatorObjArray.Length != 0)
                {
                    // Only the first element's ViewSettingObject is used; any further elements are
                    // ignored.
                    ViewSettingManager.Instance.ViewSetting = deviceList3DSimulatorObjArray[0].ViewSettingObject;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// wpfのLEDディスプレイ情報を受けて、受信処理実施
        /// </summary>
        public object UpdateLedDisplayWpf(object daties)
        {
            // The handling is the same as for dimension lines, through RefreshEntities.
            return RefreshEntities(daties);
        }

        /// <summary>
        /// wpfの寸法線情報を受けて、受信処理実施
        /// </summary>
        public object UpdateDimensionWpf(object daties)
        {
            // The handling is the same as for LED displays, through RefreshEntities.
            return RefreshEntities(daties);
        }

        /// <summary>
        /// Refreshes each entity from the host's object of the same id; true only when every object
        /// names an entity.
        /// </summary>
        private bool RefreshEntities(object daties)
        {
            // A null, empty or differently typed payload gives false.
            if (daties is BaseObject[] objs && objs.Length != 0)
            {
                bool isOk = true;
                foreach (var obj in objs)
                {
                    // &= has no short circuit, so every object is refreshed even after a miss. If
                    // the first of two objects misses, both are still refreshed and the result is
                    // false.
                    isOk &= EntityManager.Instance.RefreshEntity(obj);
                }
                return isOk;
            }
            return false;
        }

        /// <summary>
        /// FMPと投影機の接続: { old projector id, linked projector id, FMP id }; either projector id
        /// may be empty.
        /// </summary>
        public object UpdateFMPLinkPJWPF(object daties)
        {
            // Each element is read with as string, so a non-string element becomes null instead of
            // throwing. An FMP id that does not resolve to an FmpEntity gives false.
            if (daties is object[] ids && ids.Length == 3 && EntityManager.Instance.Get(ids[2] as string) is FmpEntity fmp)
            {
                // The old projector id comes first, then the newly linked one.
                fmp.RelinkProjector(ids[0] as string, ids[1] as string);
                return true;
            }
            return false;
        }

        /// <summary>
        /// FMPの接続を全て解除: { FMP id }.
        /// </summary>
        public object ClearFMPLinkPJWPF(object daties)
        {
            // The payload holds exactly one element, the FMP id; anything else gives false.
            if (daties is object[] ids && ids.Length == 1 && EntityManager.Instance.Get(ids[0] as string) is FmpEntity fmp)
            {
                // Every projector link of this FMP is cleared in one call.
                fmp.ClearProjectorLinks();
                return true;
            }
            return false;
        }
        #endregion
        #region 光源エンティティに変化
        /// <summary>
        /// wpfのLight情報を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public bool UpdateLightWpf(object daties)
        {
            // Unlike most handlers, this one tests the payload itself against LightObject[] before
            // casting.
            if (daties != null && daties is LightObject[])
            {
                var obj = (LightObject[])daties;
                // An empty array gives false before any lookup.
                if (obj.Length != 0)
                {
                    var LightEntitys = EntityManager.Instance.Get(obj.Select(_ => _.ObjId).ToArray());

                    if (LightEntitys != null)
                    {
                        for (int i = 0; i < LightEntitys.Length; i++)
                        {
                            // Entity i is refreshed from obj[i], paired by position.
                            LightEntitys[i].RefreshEntity(obj[i]);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// wpfのデバイスロックを受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public bool UpdateDeviceLockWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var data = (object[])daties;
                // data[0] must be the id array and data[1] a boxed bool. One lock state applies to
                // every listed entity.
                var objIDArray = (string[])data[0];
                var isLock = (bool)data[1];
                var baseEntities = EntityManager.Instance.Get(objIDArray);
                if(baseEntities != null)
                {
                    for (int i = 0; i < baseEntities.Length; i++)
                    {
                        // The same lock flag is passed to each entity in turn.
                        baseEntities[i].LockFuntion(isLock);
                    }
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// wpfのデバイス非表示を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public bool UpdateDeviceShowHideWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var data = (object[])daties;
                // data[0] must be the id array and data[1] a boxed bool. One visibility state
                // applies to every listed entity.
                var objIDArray = (string[])data[0];
                var isShow = (bool)data[1];
                var baseEntities = EntityManager.Instance.Get(objIDArray);
                if (baseEntities != null)
                {
                    for (int i = 0; i < baseEntities.Length; i++)
                    {
                        //isShow=trueと、Showを呼び出す
                        baseEntities[i].HideFuntion(isShow);
                    }
                    // True is returned once Get yields an array.
                    return true;
                }

            }
            return false;

        }

        /// <summary>
        /// wpfでは、表示デバイスリストのダブルクリックを受けて、3Dで表示する部分に移動し、見えるように視点を再設定する
        /// </summary>
        /// <param name="daties">指定エンティティを配列へのIDに設定</param>
        public bool DeviceDoubleClickWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var objIDArray = (object[])daties;
                // Focus is called with the default FocusMode value.
                ViewManager.Instance.RuntimeSceneComponent?.Focus(default(Battlehub.RTHandles.FocusMode));
                // True is returned for any object-array payload, even when there is no
                // RuntimeSceneComponent.
                return true;

            }
            return false;
        }

        /// <summary>
        /// wpfの名前編集を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public bool UpdateDeviceNameWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var datas = (object[])daties;
                // datas[0] is a single id and datas[1] is the new name.
                var objID = (string)datas[0];
                var name = (string)datas[1];
                var baseEntity = EntityManager.Instance.Get(objID);
                if (baseEntity != null)
                {
                    // Only the list name shown for the entity is refreshed.
                    baseEntity.RefreshListName(name);
                    return true;
                }

            }
            return false;
        }
        #endregion
        #region シーンに変化
        /// <summary>
        /// wpfのシーン更新情報を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public bool UpdateSceneWpf(object daties)
        {
            if (daties != null && daties is SceneObject[])
            {
                var sceneObjectArray = (SceneObject[])daties;
                if (sceneObjectArray != null
                   && sceneObjectArray.Length != 0)
                {
                    // Only the first SceneObject becomes SceneOption's current item; any others
                    // are ignored.
                    SceneOption.Instance.SceneItem = sceneObjectArray[0];
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// カメラ情報更新通知メッセージ
        /// </summary>
        /// <param name="sceneObjArray"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateSceneUnity(SceneObject[] sceneObjArray, bool customPlayAniObj, bool isDraging = true)
        {
            if (sceneObjArray != null)
            {
                if ((isDraging && isSceneCameraBack) || (!isDraging))
                {
                    // The payload is { scene objects, customPlayAniObj }.
                    object[] param = new object[2];
                    param[0] = sceneObjArray;
                    param[1] = customPlayAniObj;

                    // The same gating as the transform senders, on isSceneCameraBack.
                    isSceneCameraBack = !isDraging;
                    bool isDrag = isDraging;
                    ShareMemoryManager.Instance.CallRemoteMethod(param, result =>
                    {
                        // A current reply only reopens the gate; nothing is refreshed.
                        if (!isDrag || (isDrag && !isSceneCameraBack))
                        {
                            isSceneCameraBack = true;
                        }
                    });
                }
            }
        }
        /// <summary>
        /// シーンのシーン情報を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public bool SceneIsEnabledWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var datas = (object[])daties;
                // Exactly two elements are required: the scene id and the enable flag.
                if (datas.Length == 2)
                {
                    var scenesid = (string)datas[0];
                    var bEnable = (bool)datas[1];
                    // The host receives setEnable's own result.
                    return SceneOption.Instance.setEnable(scenesid, bEnable);
                }
            }
            return false;
        }
        /// <summary>
        /// シーンの追加情報を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public bool AddSceneItemWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var datas = (object[])daties;
                if (datas.Length == 2)
                {
                    var scenesid = (string)datas[0];
                    // The second element is an image path, passed to CreateImage together with the
                    // scene id.
                    var imagePath = (string)datas[1];
                    return SceneOption.Instance.CreateImage(scenesid, imagePath);
                }
            }
            return false;
        }
        /// <summary>
        /// シーンの再生情報を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public bool PlaySceneListWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var datas = (object[])daties;
                // Exactly four elements are required, or false is returned before any cast.
                if (datas.Length != 4)
                {
                    return false;
                }
                var sceneItem = (SceneObject[])datas[0];
                // Unboxing with (float) needs a boxed float; a boxed double or int here throws.
                float fps = (float)datas[1];
                float playingTime = (float)datas[2];
                bool bLoop = (bool)datas[3];

                // The last argument is always false for playback started from this handler.
                return SceneOption.Instance.PlayScenesAnimation(sceneItem, fps, playingTime, bLoop, false);
            }
            return false;
        }
        /// <summary>
        /// シーン変化通知メッセージ
        /// </summary>
        /// <param name="sceneID"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlaySceneChangeUnity(string sceneID)
        {
            if (sceneID != null)
            {
                ShareMemoryManager.Instance.CallRemoteMethod(sceneID, result => { });
            }
        }
        /// <summary>
        /// Export Video場合の処理準備を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public bool ExportVideoStartWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var datas = (object[])daties;
                // Six elements are required, or false is returned before any cast.
                if (datas.Length != 6)
                {
                    return false;
                }
                var sceneItem = (SceneObject[])datas[0];
                // The local name is read with ToString rather than a cast.
                var localname = datas[1].ToString();
                var fps = (float)datas[2];
                var playingTime = (float)datas[3];
                // x and y must be boxed ints, and fps and playingTime boxed floats, because
                // unboxing needs the exact type.
                var x = (int)datas[4];
                var y = (int)datas[5];

                return SceneOption.Instance.ExportVideoStart(sceneItem, localname, fps, playingTime, x, y);
            }
            return false;
        }
        /// <summary>
        /// Export Video場合の処理終了を受けて、受信処理実施
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public bool ExportVideoStopWpf(object daties)
        {
            // Returns ExportVideoStop's result to the host.
            return SceneOption.Instance.ExportVideoStop();
        }
        /// <summary>
        /// Export Video中の進捗状況を報告通知メッセージ
        /// </summary>
        /// <param name="progress"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExportVideoCallBackUnity(float progress, bool state)
        {
            // The payload { progress, state } goes out on each call with no gate, and the reply is
            // ignored.
            object[] param = new object[2];
            param[0] = progress;
            param[1] = state;
            ShareMemoryManager.Instance.CallRemoteMethod(param, result => { });
        }
        #endregion
        #region Wpf起動時に読み込まれる構造物データに変更する
        /// <summary>
        /// 構造物データ生成通知メッセージ
        /// </summary>
        /// <param name="daties"></param>
        public bool CreateStructureMeshAreaSelectWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var obj = (object[])daties;
                // Only the first id in the string array is used.
                var structureId = ((string[])obj[0])[0];
                var exculdeLine = (bool)obj[1];
                // The lookup result is cast to StructureEntity, so a null lookup gives false.
                var entity = (StructureEntity)EntityManager.Instance.Get(structureId);
                if (entity != null)
                {
                    // The host receives CreateMeshSelectArea's own result.
                    return entity.CreateMeshSelectArea();

                }
            }
            return false;
        }
        /// <summary>
        /// 構造物データ変更通知メッセージ
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public bool UpdateStructureMeshAreaSelectWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var obj = (object[])daties;
                string[] objIDArray = (string[])obj[0];
                var folderPath = (string)obj[1];
                // The folder is checked before the entity lookup, so a missing or empty path gives
                // false without touching any entity.
                if(string.IsNullOrEmpty(folderPath) || !System.IO.Directory.Exists(folderPath))
                {

                    return false;
                }
                // Only the first id in the array is used.
                var structureId = objIDArray[0];
                var entity = (StructureEntity)EntityManager.Instance.Get(structureId);
                if (entity != null)
                {
                    entity.FlipStructureImportMesh(folderPath);
                    // True is returned once FlipStructureImportMesh completes.
                    return true;

                }
            }
            return false;
        }
        #endregion

        #region コンテンツ関係
        /// <summary>
        /// 視錐台コンテンツ描画領域の参照点情報更新通知メッセージ
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object? ContentAreaReferencePointWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var objs = (object[])daties;
                // An empty array, an empty id or an unknown entity all give null, so the host
                // cannot tell these cases apart.
                if (objs.Length == 0)
                    return null;
                // The first element is converted with ToString, so an id of any boxed type is
                // accepted.
                var rectEntityId = objs[0].ToString();
                if (string.IsNullOrEmpty(rectEntityId))
                    return null;
                var rectEntity = (ContentsOutlineSimEntity?)EntityManager.Instance.Get(rectEntityId);
                if (rectEntity == null)
                    return null;
                // The frustum comes back as a two-item tuple from the entity.
                var frustumPointPositions = rectEntity.GetViewFrustum();
                // The reply carries the tuple's two items in order.
                return new object[]{
                    frustumPointPositions.Item1,
                    frustumPointPositions.Item2
                };
            }
            return null;
        }

        /// <summary>
        /// 視錐台コンテンツのN分割による描画領域の参照頂点情報を更新通知メッセージ
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object? ContentAreaReferencePointsNxNWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var objs = (object[])daties;
                // Exactly three elements are required: the id, the X count and the Y count.
                if (objs.Length != 3) 
                    return null;
                var rectEntityId = objs[0].ToString();
                if (string.IsNullOrEmpty(rectEntityId))
                    return null;
                int rectXCount, rectYCount;
                try
                {
                    // The counts go through ToString and then int.Parse, so a boxed 4 and the
                    // string "4" both give 4. Text that is not an integer, or a value beyond int's
                    // range, lands in the catch and gives null.
                    rectXCount = int.Parse(objs[1].ToString());
                    rectYCount = int.Parse(objs[2].ToString());
                }
                catch
                {
                    return null;
                }
                // An unknown id gives null, the same as a bad count.
                var rectEntity = (ContentsOutlineSimEntity?)EntityManager.Instance.Get(rectEntityId);
                if (rectEntity == null)
                    return null;
                var frustumPoints = rectEntity.GetViewFrustumNxN(rectXCount, rectYCount);
                // If either tuple item is null the reply is null, never a partial array.
                if (frustumPoints.Item1 == null || frustumPoints.Item2 == null)
                {
                    return null;
                }
                return new object[]
                {
                    frustumPoints.Item1,
                    frustumPoints.Item2
                };
            }
            return null;
        }

        /// <summary>
        /// 視錐台のFMPを参照点情報更新通知メッセージ
        /// </summary>
        /// <param name="daties"></param>
        /// <returns></returns>
        public object? ContentAreaReferencePointFMPWpf(object daties)
        {
            if (daties != null && daties is object[])
            {
                var objs = (object[])daties;
                // Exactly two elements are required: the id and the projector location list.
                if (objs.Length != 2) 
                    return null;
                var rectEntityId = objs[0].ToString();
                if (string.IsNullOrEmpty(rectEntityId)) 
                    return null;
                var rectEntity = (ContentsOutlineSimEntity?)EntityManager.Instance.Get(rectEntityId);
                if (rectEntity == null) 
                    return null;
                // The list is cast without a type test, so it must be a
                // List<PjLocationInformation>.
                var fmpLocationList = (List<PjLocationInformation>)objs[1];
                var frustumPoints = rectEntity.GetViewFrustumFMP(fmpLocationList);
                return new object[]
                {
                    frustumPoints.Item1,
                    frustumPoints.Item2
                };
            }
            return null;
        }
        #endregion

        #region 測距
        /// <summary>
        /// 測距メッセージ
        /// </summary>
        /// <param name="p1"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateStage_RangingUnity(Vector3 p1, Vector3 p2, float distance)
        {
            // The payload is { p1, p2, distance }, with the points copied into IIAVector3.
            object[] param = new object[3];
            //配列内の座標変換
            param[0] = new IIAVector3(p1.x, p1.y, p1.z);
            param[1] = new IIAVector3(p2.x, p2.y, p2.z);
            // distance is sent as given; it is not recomputed here from p1 and p2.
            param[2] = distance;

            // There is no gate and no reply handling, so every measurement is sent.
            ShareMemoryManager.Instance.CallRemoteMethod(param,result=>
            {
            });
        }
        #endregion
    }
}
