/*
 * Shows a LightObject as a small yellow sphere that carries a Unity Light, with a LineRenderer on
 * the root that outlines the light's reach. CreateObj builds the sphere, the light and the line
 * once the base has made the root. RefreshObject then copies the type, cone angles, color,
 * intensity and range from the data onto the light, and sets rotation locks by type.
 * RefreshCommandBuffer either draws a spot cone or three point-light circles in world space, or
 * clears the line. The light is switched off in Edit mode and on otherwise, both on refresh and on
 * mode change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Battlehub.RTCommon;
using LorviZa.Model;
using UnityEngine.Rendering;

namespace LorviZa.View3D
{
    /// <summary>
    /// LightEntity 物件
    /// </summary>
    public class LightEntity : TransformEntity
    {
        /// <summary>
        /// Both stay null until CreateObj runs. While they are null, RefreshLight returns early and
        /// ClearLineRenderer does nothing.
        /// </summary>
        Light lightCom;
        LineRenderer lineRenderer;

        public LightEntity(BaseObject data) : base(data)
        {
            if (data is not LightObject)
            {
                Debug.LogError("data type is not type of LightEntity");
            }
        }

        private LightObject m_data
        {
            get
            {
                return (LightObject)data;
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
            if (_gameObject != null)
            {
                _model = GameObject.CreatePrimitive(PrimitiveType.Sphere);

                // The Light sits on the sphere, which is later placed at the root's origin with no
                // rotation, so the light shares the root's position and direction.
                lightCom = _model.AddComponent<Light>();
                lightCom.shadows = LightShadows.Soft;

                // The outline is on the root, is drawn in world coordinates, and starts with no
                // points until a gizmo is drawn.
                lineRenderer = _gameObject.AddComponent<LineRenderer>();
                lineRenderer.startWidth = 0.02f;
                lineRenderer.endWidth = 0.02f;
                lineRenderer.useWorldSpace = true;
                lineRenderer.shadowCastingMode = ShadowCastingMode.Off;
                lineRenderer.positionCount = 0;
                lineRenderer.material = CreateDrawMaterial();

                // The scale is set while the sphere has no parent. SetParent then keeps its world
                // size at 0.2 by adjusting the local scale to the root's scale.
                _model.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                _model.transform.SetParent(_gameObject.transform);
                _model.transform.localPosition = Vector3.zero;
                _model.transform.localRotation = Quaternion.identity;
                _model.GetComponent<Renderer>().material = CreateLightModelMaterial();
                _model.name = "model";

                if (Parent != null)
                {
                    _gameObject.transform.SetParent(Parent.gameObject.transform);
                }
                callback?.Invoke(_gameObject);
            }
        }

        protected override void RefreshObject(BaseObject data = null)
        {
            base.RefreshObject(data);
            RefreshLight();
        }

        private void RefreshLight()
        {
            if (lightCom == null)
            {
                return;
            }

            // Light types other than Spot and Point leave the Unity light type and the rotation
            // locks as they were.
            switch (m_data.LightType)
            {
                case LorviZa.Model.LightType.Spot:
                    lightCom.type = UnityEngine.LightType.Spot;

                    // The outer cone angle comes from FieldAngle and the inner cone from
                    // BeamAngle.
                    lightCom.spotAngle = m_data.FieldAngle;
                    lightCom.innerSpotAngle = m_data.BeamAngle;
                    // A spot light may be turned about X and Y but not rolled about Z.
                    // RefreshHandle lets the handle pick up the new locks.
                    lockAxes.RotationZ = true;
                    lockAxes.RotationX = false;
                    lockAxes.RotationY = false;
                    HandleEditor.Instance.RefreshHandle();
                    break;
                case LorviZa.Model.LightType.Point:
                    lightCom.type = UnityEngine.LightType.Point;

                    // Rotation does not change how a point light lights the scene, so all three
                    // rotation axes are locked.
                    lockAxes.RotationZ = true;
                    lockAxes.RotationX = true;
                    lockAxes.RotationY = true;
                    HandleEditor.Instance.RefreshHandle();
                    break;
            }

            // Each channel is clamped to 0..255 before the byte cast, so 300 becomes 255 and -5
            // becomes 0 instead of wrapping around.
            Color32 gizmoColor = new Color32(
                (byte)Math.Clamp(m_data.Color.r, 0, 255),
                (byte)Math.Clamp(m_data.Color.g, 0, 255),
                (byte)Math.Clamp(m_data.Color.b, 0, 255),
                (byte)Math.Clamp(m_data.Color.a, 0, 255));

            lightCom.color = gizmoColor;
            lightCom.intensity = m_data.Intensity;
            lightCom.range = m_data.Range;

            // The outline takes the light's color, which replaces the orange set in
            // CreateDrawMaterial.
            if (lineRenderer != null)
            {
                lineRenderer.material.color = gizmoColor;
            }


            // This follows the same rule as EditModeChange: the light is off while editing and on
            // in every other mode.
            switch (editModeType)
            {
                case EditModeType.Edit:
                    lightCom.enabled = false;
                    break;
                default:
                    lightCom.enabled = true;
                    break;
            }
        }

        private void DrawLightGizmo()
        {
            // The choice is made by the Unity light type that RefreshLight set, not by the data.
            // Other types erase the outline.
            switch (lightCom.type)
            {
                case UnityEngine.LightType.Spot:
                    DrawLightSpotGizemo();
                    break;
                case UnityEngine.LightType.Point:
                    DrawLightPointGizemo();
                    break;
                default:
                    ClearLineRenderer();
                    break;
            }
        }

        private Material CreateDrawMaterial()
        {
            // The color is semi-transparent orange (alpha 120 of 255), and _ZWrite 0 keeps the
            // lines from writing depth.
            Material mat = new Material(Shader.Find("Battlehub/RTHandles/Models/AxisShader")) { color = new Color32(255, 128, 0, 120) };
            mat.SetFloat("_ZWrite", 0);
            return mat;
        }

        private Material CreateLightModelMaterial()
        {
            Material mat = new Material(Shader.Find("Battlehub/RTHandles/Models/AxisShader")) { color = Color.yellow };
            mat.SetFloat("_ZWrite", 0);
            return mat;
        }

        private void DrawLightSpotGizemo()
        {
            // Points are built in local space, and TransformPoint multiplies them by the scale.
            // Dividing by the largest axis scale keeps the drawn length near the world range: with
            // scale 2 and range 10, local z is 5 and world z is 10.
            var lossyScale = gameObject.transform.lossyScale;
            var maxScale = Mathf.Max(lossyScale.x, lossyScale.y, lossyScale.z);
            float range = lightCom.range;
            float coneAngle = lightCom.spotAngle;

            // This is the radius of the cone's far rim. With range 10 and a 60 degree cone it is
            // 10 × tan 30° ≈ 5.77 before scaling.
            float baseRadius = range * Mathf.Tan(coneAngle * 0.5f * Mathf.Deg2Rad) / maxScale;

            int posLineStartSectionCount = 4;
            int angleLineSectionCount = 36;

            // One connected strip holds 4 spokes × 2 + 36 rim points + 2 = 46 points. Indices 0–7
            // alternate between apex and rim, 8 returns to the apex, 9–44 trace the rim, and 45
            // closes it.
            lineRenderer.positionCount = posLineStartSectionCount * 2 + angleLineSectionCount + 2;

            for (int i = 0; i < posLineStartSectionCount; i++)
            {
                // The spokes sit at 0, 90, 180 and 270 degrees. Sine feeds x and cosine feeds y,
                // so 0 degrees points along local +Y.
                float angle = Mathf.Deg2Rad * (((float)i) / posLineStartSectionCount * 360f);
                Vector3 endPoint = new Vector3(Mathf.Sin(angle) * baseRadius, Mathf.Cos(angle) * baseRadius, range / maxScale);
                endPoint = gameObject.transform.TransformPoint(endPoint);

                lineRenderer.SetPosition(i * 2, gameObject.transform.position);
                lineRenderer.SetPosition(i * 2 + 1, endPoint);

                if (i == posLineStartSectionCount - 1)
                {
                    // This extra apex point makes the strip leave the apex toward the rim's first
                    // point, which lies on the first spoke, instead of cutting across the cone.
                    lineRenderer.SetPosition(i * 2 + 2, gameObject.transform.position);
                }
            }

            for (int i = 0; i < angleLineSectionCount; i++)
            {
                float angle = Mathf.Deg2Rad * (((float)i) / angleLineSectionCount * 360f);
                Vector3 endPoint = new Vector3(Mathf.Sin(angle) * baseRadius, Mathf.Cos(angle) * baseRadius, range / maxScale);
                endPoint = gameObject.transform.TransformPoint(endPoint);
                lineRenderer.SetPosition(posLineStartSectionCount * 2 + 1 + i, endPoint);
            }

            // Copies rim point 9 into the last slot to close the circle.
            lineRenderer.SetPosition(lineRenderer.positionCount - 1, lineRenderer.GetPosition(posLineStartSectionCount * 2 + 1));
        }

        private void DrawLightPointGizemo()
        {
            var lossyScale = gameObject.transform.lossyScale;
            var maxScale = Mathf.Max(lossyScale.x, lossyScale.y, lossyScale.z);
            // This applies the same scale division as the spot gizmo, here to the radius of all
            // three circles.
            float range = lightCom.range / maxScale;

            int angleLineSectionCount = 36;
            int xyLineSectionCount = angleLineSectionCount;
            // The second circle (local XZ plane) runs 45 steps, one and a quarter turns, so it
            // ends at (0, 0, range), where the third circle begins. The extra quarter avoids a
            // chord across the sphere. In all this makes 37 + 46 + 37 = 120 points.
            int yzLineSectionCount = angleLineSectionCount + angleLineSectionCount / 4;
            int xzLineSectionCount = angleLineSectionCount;
            lineRenderer.positionCount = xyLineSectionCount + 1 + (yzLineSectionCount + 1) + (xzLineSectionCount + 1);
            int posCount = 0;

            for (int i = 0; i <= xyLineSectionCount; i++)
            {
                // i % 36 turns the last step back to angle 0 and closes the circle. The first loop
                // traces the local XY plane from (range, 0, 0), which is where the second loop
                // starts.
                float angle = Mathf.Deg2Rad * ((i % angleLineSectionCount) / (float)angleLineSectionCount * 360f);

                Vector3 endPoint = new Vector3(Mathf.Cos(angle) * range, Mathf.Sin(angle) * range, 0);
                endPoint = gameObject.transform.TransformPoint(endPoint);
                lineRenderer.SetPosition(posCount++, endPoint);
            }

            for (int i = 0; i <= yzLineSectionCount; i++)
            {
                float angle = Mathf.Deg2Rad * ((i % angleLineSectionCount) / (float)angleLineSectionCount * 360f);

                Vector3 endPoint = new Vector3(Mathf.Cos(angle) * range, 0, Mathf.Sin(angle) * range);
                endPoint = gameObject.transform.TransformPoint(endPoint);
                lineRenderer.SetPosition(posCount++, endPoint);
            }

            for (int i = 0; i <= xzLineSectionCount; i++)
            {
                float angle = Mathf.Deg2Rad * ((i % angleLineSectionCount) / (float)angleLineSectionCount * 360f);

                // The 90 degree offset starts this YZ circle at (0, 0, range), matching the end of
                // the previous circle.
                Vector3 endPoint = new Vector3(0, Mathf.Cos(angle + Mathf.Deg2Rad * 90f) * range, Mathf.Sin(angle + Mathf.Deg2Rad * 90f) * range);
                endPoint = gameObject.transform.TransformPoint(endPoint);
                lineRenderer.SetPosition(posCount++, endPoint);
            }
        }

        private void ClearLineRenderer()
        {
            if (lineRenderer != null)
            {
                lineRenderer.positionCount = 0;
            }
        }

        protected override void InitMeshAndRender()
        {
            // Only the sphere's renderer is registered, with its materials stored per renderer.
            // The dictionary is created on first use, and Add throws if the same renderer is
            // registered twice.
            m_renderer = new Renderer[] { model.GetComponent<Renderer>() };

            if (m_renderer != null && m_renderer.Length != 0)
            {
                foreach (var o in m_renderer)
                {
                    Material[] materialArray = o.materials;
                    if (m_RenderMaterialPairs == null)
                    {
                        m_RenderMaterialPairs = new Dictionary<Renderer, Material[]>();
                    }
                    m_RenderMaterialPairs.Add(o, materialArray);
                }
            }
        }

        protected override void RefreshCommandBuffer(IRTECamera camera)
        {
            // The outline is drawn only in Edit mode, for a light that is visible and selected.
            // Otherwise it is erased.
            if (editModeType != EditModeType.Edit || data.Hide || !isSelected)
            {
                ClearLineRenderer();
                return;
            }

            DrawLightGizmo();
        }

        // 物件在編輯模式及其他模式時表現不同
        public override void EditModeChange(EditModeType editMode)
        {
            base.EditModeChange(editMode);
            // lightCom is null before CreateObj, so a mode change that comes that early reaches
            // only the base.
            if (lightCom != null)
            {
                switch (editModeType)
                {
                    case EditModeType.Edit:
                        lightCom.enabled = false;
                        break;
                    default:
                        lightCom.enabled = true;
                        break;
                }
            }
        }
    }
}
