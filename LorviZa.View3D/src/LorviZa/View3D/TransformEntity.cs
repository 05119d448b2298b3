/*
 * Base for entities backed by GeneralObject data whose placement lives in ConfigInfo (center,
 * rotation, scaling). It applies those values to the GameObject's local transform and reads the
 * live transform back through Center, Rotation and Scale. The Refresh* methods update ConfigInfo
 * and, unless told not to, apply one component to the GameObject. Selection, lock and hide changes
 * add the entity to HandleEditor's targets or remove it from them, so transform handles appear
 * only on a selected entity that is neither locked nor hidden.
 */
using Battlehub.RTCommon;
using LorviZa.Model;
using System.Collections.Generic;
using UnityEngine;

namespace LorviZa.View3D
{
    public abstract class TransformEntity : BaseEntity
    {
        protected LockAxes lockAxes;
        public TransformEntity(BaseObject data) : base(data)
        {
            // Other data types are logged but still constructed; for them the Refresh* methods
            // later return false and RefreshObject skips the config step.
            if (!(data is GeneralObject))
            {
                Debug.LogError("data type is not type of GeneralObject");
            }
        }
        /// <summary>
        /// Builds a new empty map on every read; subclasses override it to list the RuntimeTool
        /// entries they support, and ToolDic exposes it.
        /// </summary>
        protected virtual Dictionary<RuntimeTool, EntityHandleTool> usefulToolList
        {
            get
            {
                return new Dictionary<RuntimeTool, EntityHandleTool>() { };
            }
        }
        public Dictionary<RuntimeTool, EntityHandleTool> ToolDic
        {
            get
            {
                return usefulToolList; ;
            }
        }
        private LorviZa.Model.IIAVector3 _center;
        /// <summary>
        /// 中心点
        /// </summary>
        public LorviZa.Model.IIAVector3 Center
        {
            // Read live from the GameObject's local position on each access, so it is relative to
            // the parent, such as EntityManager's root; with no GameObject it is (0,0,0).
            get
            {
                if (gameObject != null)
                {
                    _center.X = gameObject.transform.localPosition.x;
                    _center.Y = gameObject.transform.localPosition.y;
                    _center.Z = gameObject.transform.localPosition.z;
                }
                else
                {
                    _center = new LorviZa.Model.IIAVector3(0, 0, 0);
                }
                return _center;
            }
        }

        private LorviZa.Model.IIAVector3 _rotation;
        /// <summary>
        /// 欧拉角
        /// </summary>
        public LorviZa.Model.IIAVector3 Rotation
        {
            get
            {
                if (gameObject != null)
                {
                    // Converts the local rotation to Euler angles through the iiaEularAngles
                    // extension, falling back to (0,0,0) with no GameObject.
                    _rotation = gameObject.transform.localRotation.iiaEularAngles();
                }
                else
                {
                    _rotation = new LorviZa.Model.IIAVector3(0, 0, 0);
                }
                return _rotation;
            }
        }
        private LorviZa.Model.IIAVector3 _scale;
        /// <summary>
        /// 体积
        /// </summary>
        public LorviZa.Model.IIAVector3 Scale
        {
            get
            {
                // Mirrors the local scale on each read, or (0,0,0) without a GameObject.
                if (gameObject != null)
                {
                    _scale.X = gameObject.transform.localScale.x;
                    _scale.Y = gameObject.transform.localScale.y;
                    _scale.Z = gameObject.transform.localScale.z;
                }
                else
                {
                    _scale = new LorviZa.Model.IIAVector3(0, 0, 0);
                }
                return _scale;
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            // Removes the entity from the handle targets so no transform handle stays attached
            // after destruction.
            HandleEditor.Instance.RemoveTarget(this);
        }

        public override void CreateOver()
        {
            base.CreateOver();
            // Runs after base set-up and needs a GameObject to attach the LockAxes component to.
            lockAxes = gameObject.AddComponent<LockAxes>();
        }

        protected override void RefreshObject(BaseObject data = null)
        {
            base.RefreshObject(data);
            // Every refresh applies the whole stored placement through RefreshConfigType.All.
            if (this.data is GeneralObject)
            {
                GeneralObject generalObject = (GeneralObject)this.data;
                RefreshConfigInfo(generalObject.ConfigInfo, RefreshConfigType.All);
            }
        }
        /// <summary>
        /// 刷新位置信息
        /// </summary>
        /// <param name="info"></param>
        /// <param name="configType"></param>
        private void RefreshConfigInfo(ConfigInformation info, RefreshConfigType configType)
        {
            if (gameObject != null)
            {
                //判断是否是新创建的对象
                if (info.IsCreate)
                {
                    //重置位置
                    gameObject.transform.position = Vector3.zero;
                    gameObject.transform.rotation = Quaternion.identity;
                    gameObject.transform.localScale = Vector3.one;
                    TransformEntity[] entityList = { this };
                    //重新写入配置文件
                    ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_CenterUnity(entityList, true);
                    ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_RotationUnity(entityList, true);
                    ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_ScaleUnity(entityList, true);

                    info.IsCreate = false;
                }
                else
                {
                    // Each mode touches only its own part; for example Position with Center
                    // (1,2,3) sets localPosition to (1,2,3) and leaves rotation and scale as they
                    // are.
                    switch (configType)
                    {
                        case RefreshConfigType.All:
                            gameObject.transform.localPosition = new Vector3(info.Center.X, info.Center.Y, info.Center.Z);
                            gameObject.transform.localEulerAngles = new Vector3(info.Rotation.X, info.Rotation.Y, info.Rotation.Z);
                            // For the Osca4bp type, a full refresh leaves scale untouched, while
                            // the explicit Scale mode and the default branch still set it.
                            if (data.ObjType != ObjectTypes.Osca4bp)
                            {
                                gameObject.transform.localScale = new Vector3(info.Scaling.X, info.Scaling.Y, info.Scaling.Z);
                            }
                            break;
                        case RefreshConfigType.Position:
                            gameObject.transform.localPosition = new Vector3(info.Center.X, info.Center.Y, info.Center.Z);
                            break;
                        case RefreshConfigType.Scale:
                            gameObject.transform.localScale = new Vector3(info.Scaling.X, info.Scaling.Y, info.Scaling.Z);
                            break;
                        case RefreshConfigType.Rotation:
                            gameObject.transform.localEulerAngles = new Vector3(info.Rotation.X, info.Rotation.Y, info.Rotation.Z);
                            break;
                        default:
                            gameObject.transform.localPosition = new Vector3(info.Center.X, info.Center.Y, info.Center.Z);
                            gameObject.transform.localEulerAngles = new Vector3(info.Rotation.X, info.Rotation.Y, info.Rotation.Z);
                            gameObject.transform.localScale = new Vector3(info.Scaling.X, info.Scaling.Y, info.Scaling.Z);
                            break;
                    }
                }

            }
        }

        /// <summary>
        /// Stores the new center in ConfigInfo; with isSetObj false only the data changes, which
        /// suits a GameObject that is already in place. Returns false when the data is not a
        /// GeneralObject.
        /// </summary>
        public virtual bool RefreshCenter(IIAVector3 localPosition,bool isSetObj = true)
        {
            if (data is GeneralObject)
            {
                GeneralObject generalObject = (GeneralObject)data;
                generalObject.ConfigInfo.Center = localPosition;
                if (isSetObj)
                {
                    RefreshConfigInfo(generalObject.ConfigInfo, RefreshConfigType.Position);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Re-applies the already stored center to the GameObject without changing ConfigInfo; with
        /// isSetObj false it only reports whether the data is a GeneralObject.
        /// </summary>
        public virtual bool RefreshCenter(bool isSetObj = true)
        {
            if (data is GeneralObject)
            {
                GeneralObject generalObject = (GeneralObject)data;
                if (isSetObj)
                {
                    RefreshConfigInfo(generalObject.ConfigInfo, RefreshConfigType.Position);
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// Stores the Euler angles in ConfigInfo and, when isSetObj is true, applies them as local
        /// Euler angles.
        /// </summary>
        public virtual bool RefreshRotation(IIAVector3 localEulerAngles, bool isSetObj = true)
        {
            if (data is GeneralObject)
            {
                GeneralObject generalObject = (GeneralObject)data;
                generalObject.ConfigInfo.Rotation = localEulerAngles;

                if (isSetObj)
                {
                    RefreshConfigInfo(generalObject.ConfigInfo, RefreshConfigType.Rotation);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 刷新旋转角度 ，不更新原，刷新3dview的entity上
        /// </summary>
        /// <param name="isSetObj"></param>
        /// <returns></returns>
        public virtual bool RefreshRotation(bool isSetObj = true)
        {
            if (data is GeneralObject)
            {
                GeneralObject generalObject = (GeneralObject)data;

                if (isSetObj)
                {
                    RefreshConfigInfo(generalObject.ConfigInfo, RefreshConfigType.Rotation);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Stores the scale in ConfigInfo and, when isSetObj is true, applies it to the local
        /// scale; this path sets scale for every object type.
        /// </summary>
        public virtual bool RefreshScale(IIAVector3 localScale, bool isSetObj = true)
        {
            if (data is GeneralObject)
            {
                GeneralObject generalObject = (GeneralObject)data;
                generalObject.ConfigInfo.Scaling = localScale;

                if (isSetObj)
                {
                    RefreshConfigInfo(generalObject.ConfigInfo, RefreshConfigType.Scale);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 刷新缩放，不更新原，刷新3dview的entity上
        /// </summary>
        /// <param name="isSetObj"></param>
        /// <returns></returns>
        public virtual bool RefreshScale(bool isSetObj = true)
        {
            if (data is GeneralObject)
            {
                GeneralObject generalObject = (GeneralObject)data;

                if (isSetObj)
                {
                    RefreshConfigInfo(generalObject.ConfigInfo, RefreshConfigType.Scale);
                }
                return true;
            }
            return false;
        }

        public override void LockFuntion(bool lockState)
        {
            base.LockFuntion(lockState);

            // Handles change only while the entity is selected; for example, unlocking while
            // hidden still removes the target, because data.Hide is also checked.
            if (isSelected)
            {
                //锁定或者隐藏 去掉控制
                if (lockState == true || data.Hide == true)
                {
                    HandleEditor.Instance.RemoveTarget(this);
                }
                else
                {
                    HandleEditor.Instance.AddTarget(this);
                }
            }
        }

        public override void HideFuntion(bool hideState)
        {
            base.HideFuntion(hideState);

            // Mirrors LockFuntion: the entity gets a handle only when it is neither hidden (the
            // new state) nor locked (data.Lock).
            if (isSelected)
            {
                //锁定或者隐藏 去掉控制
                if (hideState == true || data.Lock == true)
                {
                    HandleEditor.Instance.RemoveTarget(this);
                }
                else
                {
                    HandleEditor.Instance.AddTarget(this);
                }
            }
        }

        public virtual void OnHandleChange(RuntimeTool oldValue, RuntimeTool newValue)
        {
            // Records the current and previous tool in the base fields so that subclasses can
            // react to a tool switch.
            runtimeTool = newValue;
            prevRuntimeTool = oldValue;
        }

        /// <summary>
        /// Empty hooks that subclasses override to react to handle drags.
        /// </summary>
        public virtual void OnHandleBeforeDrag(RuntimeTool tool, BaseHandle handle)
        {

        }

        public virtual void OnHandleEndDrag(RuntimeTool tool, BaseHandle handle)
        {

        }

        public virtual void OnHandleDrag(RuntimeTool tool, BaseHandle handle)
        {

        }

        public override void OnSelection()
        {
            base.OnSelection();
            // A locked or hidden entity can be selected but gets no transform handle.
            if (data.Lock == false && data.Hide == false)
            {
                HandleEditor.Instance.AddTarget(this);
            }
        }

        public override void UnSelection()
        {
            base.UnSelection();
            // Removal happens on every deselection, whether or not a handle was added.
            HandleEditor.Instance.RemoveTarget(this);
        }
    }
}
