/*
 * Shows an FmpObject in the scene as a flat blue box under the entity's root object, and draws a
 * blue line from that root to each projector it is linked to. CreateObj lets the base create
 * _gameObject, then adds the box, reparents the root under Parent when one is set, and hands the
 * root to the callback. Links are kept in projectorLinks, keyed by projector id. RelinkProjector
 * and ClearProjectorLinks add and remove them, and Tick moves both ends of every line.
 * RelinkProjector parents new lines under _gameObject, so CreateObj must have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Battlehub.RTCommon;
using LorviZa.Model;

namespace LorviZa.View3D
{
    /// <summary>
    /// FmpEntity 物件
    /// </summary>
    public class FmpEntity : TransformEntity
    {
        /// <summary>
        /// A wrong data type is only logged, and construction still completes.
        /// </summary>
        public FmpEntity(BaseObject data) : base(data)
        {
            if (data is not FmpObject)
            {
                Debug.LogError("data type is not type of FmpEntity");
            }
        }

        private FmpObject m_data
        {
            get
            {
                return (FmpObject)data;
            }
        }
        protected override Dictionary<RuntimeTool, EntityHandleTool> usefulToolList
        {
            get
            {
                // A fresh dictionary is built on every read, and it offers only the None, Move and
                // Rotate tools.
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
            // If the base produced no root object, no box is built and the callback is not invoked
            // here.
            if (_gameObject != null)
            {
                _model = GameObject.CreatePrimitive(PrimitiveType.Cube);
                _model.transform.SetParent(_gameObject.transform);
                _model.transform.localPosition = Vector3.zero;
                _model.transform.localRotation = Quaternion.identity;
                // The box measures 0.21 by 0.06 by 0.3 in the root's local units.
                _model.transform.localScale = new Vector3(0.21f, 0.06f, 0.3f);
                _model.name = "model";


                Material mat = new Material(Shader.Find("Universal Render Pipeline/Lit"));
                _model.GetComponent<Renderer>().material = mat;
                mat.color = Color.blue;
                // The queue is moved to the transparent range (3000), while the color stays fully
                // opaque blue.
                mat.renderQueue = (int)RenderQueue.Transparent;
                _model.layer = LayerMask.NameToLayer("IIAScene");

                if (Parent != null)
                {
                    _gameObject.transform.SetParent(Parent.gameObject.transform);
                }
                // The callback receives the root object, not the box.
                callback?.Invoke(_gameObject);
            }
        }

        /// <summary>The projectors this processor's outputs feed, each drawn as a line from the processor to it.</summary>
        private readonly Dictionary<string, LineRenderer> projectorLinks = new Dictionary<string, LineRenderer>();

        /// <summary>Moves an output's link from the old projector to the new one; either id may be empty.</summary>
        public void RelinkProjector(string oldProjectorId, string newProjectorId)
        {
            // The old link is always removed first, so relinking "p1" to "p1" destroys that line
            // and builds a new one.
            UnlinkProjector(oldProjectorId);
            // A null or empty new id only unlinks. An id that is already linked keeps its existing
            // line.
            if (string.IsNullOrEmpty(newProjectorId) || projectorLinks.ContainsKey(newProjectorId))
            {
                return;
            }
            var line = new GameObject("ProjectorLink").AddComponent<LineRenderer>();
            line.transform.SetParent(_gameObject.transform);
            line.gameObject.layer = LayerMask.NameToLayer("IIAScene");
            line.material = new Material(Shader.Find("Universal Render Pipeline/Unlit")) { color = Color.blue };
            line.startWidth = line.endWidth = 0.01f;
            line.positionCount = 2;
            projectorLinks.Add(newProjectorId, line);
            // Sets the new line's end points right away rather than waiting for the next Tick.
            Tick();
        }

        public void ClearProjectorLinks()
        {
            // The keys are copied first because UnlinkProjector removes entries, and removing from
            // the live dictionary would break its enumeration.
            foreach (var projectorId in new List<string>(projectorLinks.Keys))
            {
                UnlinkProjector(projectorId);
            }
        }

        private void UnlinkProjector(string projectorId)
        {
            // The null check guards Dictionary.Remove, which throws on a null key. An id that is
            // not linked is ignored.
            if (projectorId != null && projectorLinks.Remove(projectorId, out LineRenderer line))
            {
                GameObject.Destroy(line.gameObject);
            }
        }

        /// <summary>Keeps each link line's ends on the processor and its projector as they move.</summary>
        public override void Tick()
        {
            base.Tick();
            foreach (var link in projectorLinks)
            {
                // When no entity has this id, the far end is also put on the processor, which
                // shrinks the line to a point.
                var projector = EntityManager.Instance.Get(link.Key);
                link.Value.SetPosition(0, _gameObject.transform.position);
                link.Value.SetPosition(1, projector != null ? projector.gameObject.transform.position : _gameObject.transform.position);
            }
        }
    }
}
