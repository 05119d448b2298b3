/*
 * Shows a MarkerObject in the scene as a plain cube named "model" under the entity's root object.
 * CreateObj lets the base create _gameObject first. It then adds the cube at the root's origin
 * with the default size and material, reparents the root under Parent when one is set, and passes
 * the root to the callback. Only the None, Move and Rotate handles are offered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Battlehub.RTCommon;
using LorviZa.Model;

namespace LorviZa.View3D
{
    /// <summary>
    /// MarkerEntity 物件
    /// </summary>
    public class MarkerEntity : TransformEntity
    {
        /// <summary>
        /// A wrong data type is only logged, and construction still completes.
        /// </summary>
        public MarkerEntity(BaseObject data) : base(data)
        {
            if (data is not MarkerObject)
            {
                Debug.LogError("data type is not type of MarkerEntity");
            }
        }

        private MarkerObject m_data
        {
            get
            {
                return (MarkerObject)data;
            }
        }
        protected override Dictionary<RuntimeTool, EntityHandleTool> usefulToolList
        {
            get
            {
                Dictionary<RuntimeTool, EntityHandleTool> toolDic = new Dictionary<RuntimeTool, EntityHandleTool>();
                toolDic.Add(RuntimeTool.None, EntityHandleTool.None);
                toolDic.Add(RuntimeTool.Move, EntityHandleTool.GeneralMove);
                toolDic.Add(RuntimeTool.Rotate, EntityHandleTool.GeneraRotate);
                return toolDic;
            }
        }

        /// <summary>
        /// 通用初始化
        /// </summary>
        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// 建立物件
        /// </summary>
        /// <param name="callback"></param>
        public override void CreateObj(Action<object> callback)
        {
            base.CreateObj(callback);
            // If the base made no root object, nothing is built and the callback is not invoked
            // here.
            if (_gameObject != null)
            {
                _model = GameObject.CreatePrimitive(PrimitiveType.Cube);
                _model.transform.SetParent(_gameObject.transform);
                _model.transform.localPosition = Vector3.zero;
                _model.transform.localRotation = Quaternion.identity;
                _model.name = "model";

                if (Parent != null)
                {
                    _gameObject.transform.SetParent(Parent.gameObject.transform);
                }

                callback?.Invoke(_gameObject);
            }
        }
    }
}
