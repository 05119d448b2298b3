/*
 * Implements an interactive tape-measure tool for the 3D scene view: left clicks that hit a
 * collider drop points, a live segment follows the pointer from the last point, and a right click
 * ends the chain. Mouse input arrives through the public IView methods, is gated by tapelineSwitch
 * and forwarded through delegates wired in Init to OnClick, OnMoving and OnRightClick, which share
 * startPos, currentPos, currentLine and the lines list. Segments and endpoint squares are iiaLine
 * and iiaMesh records drawn into the command buffer of an RTECamera added to the scene camera, and
 * Tick re-records that buffer. Init must run before input or drawing does anything, and Release
 * undoes its subscriptions and removes the camera component.
 */
using Battlehub.RTCommon;
using LorviZa.Model;
using System.Collections.Generic;
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.Rendering;
using Camera = UnityEngine.Camera;
using Color = UnityEngine.Color;
using Mesh = UnityEngine.Mesh;
using Vector3 = UnityEngine.Vector3;

namespace LorviZa.View3D
{
    public class TapelineView : IView
    {
        /// <summary>
        /// True while the view is active; the forwarding mouse handlers, OnCommandBufferRefresh and
        /// Tick check it, so segments stay in memory but are neither drawn nor edited while it is
        /// false.
        /// </summary>
        private bool tapelineSwitch;
        /// <summary>
        /// Empty until AddListenerHandle runs in Init, so clicks and moves before Init are dropped
        /// by the null-conditional invokes.
        /// </summary>
        private System.Action<Vector3> OnClickCallBack;
        private System.Action<Vector3> OnMovingCallBack;
        private System.Action<Vector3> OnRightClickCallBack;
        /// <summary>
        /// Colour of valid segments and endpoint squares; invalidColor replaces it on the live
        /// segment while the pointer ray hits nothing.
        /// </summary>
        private Color32 lineColor = new Color32(0, 0xb6, 0xf0, 255);
        private Color invalidColor = Color.red;

        /// <summary>
        /// Anchor of the segment being drawn: the first hit point, then the end of each completed
        /// segment.
        /// </summary>
        private Vector3 startPos;
        /// <summary>
        /// Last world position computed by RayCast, either a collider hit or a point on the plane
        /// through startPos facing the camera.
        /// </summary>
        private Vector3 currentPos;

        /// <summary>
        /// Completed segments in click order, each starting where the previous one ended.
        /// </summary>
        private List<iiaLine> lines;

        private IRTE m_editor;
        /// <summary>
        /// Component added to the scene window's camera in Init and destroyed in Release; its
        /// command buffer receives all tape meshes.
        /// </summary>
        private RTECamera m_rteCamera;
        /// <summary>
        /// Supplies the cylinder and square meshes; CreateLine and CreateCube return null while it
        /// is null.
        /// </summary>
        private RuntimeHandlesComponent Appearance;


        /// <summary>
        /// Segment that follows the pointer from startPos; null before the first hit click and
        /// after a right click.
        /// </summary>
        private iiaLine currentLine;


        /// <summary>
        /// 进入视图的时候调用
        /// </summary>
        public void EnterView(ViewType prevViewType, object data = null)
        {
            // Only re-enables input and drawing; segments kept by an earlier ExitView show again.
            tapelineSwitch = true;
        }

        /// <summary>
        /// 退出视图的时候调用
        /// </summary>
        public void ExitView(ViewType nextViewType)
        {
            tapelineSwitch = false;
            // Switching to the tapeline view itself keeps the segments; any other target frees
            // their meshes, materials and labels.
            if (nextViewType != ViewType.TapelineView)
            {
                DestoryLines();

            }

        }

        public void KeyDown(KeyCode keyCode)
        {
        }

        public void KeyUp(KeyCode keyCode)
        {
        }

        public void OnApplicationFocus(bool focus)
        {

        }

        public void OnMouseButtonLeftDown(Vector3 pos)
        {
            // A left press is the only way points are added; OnClick decides whether it landed on
            // geometry.
            if (tapelineSwitch)
            {
                OnClickCallBack?.Invoke(pos);
            }
        }

        public void OnMouseButtonLeftUp(Vector3 pos)
        {
            if (tapelineSwitch)
            {

            }
        }

        public void OnMouseButtonRightDown(Vector3 pos)
        {
            // Cancels the live segment and, in dimension mode, finishes the chain via
            // OnRightClick.
            if (tapelineSwitch)
            {
                OnRightClickCallBack?.Invoke(pos);

            }
        }

        public void OnMouseButtonRightUp(Vector3 pos)
        {

        }

        public void OnMouseHandle(EntityHandleTool tool, bool isOn)
        {

        }

        public void Init()
        {
            // Appearance is passed by ref so it can be filled here; mesh creation later depends on
            // it.
            RuntimeHandlesComponent.InitializeIfRequired(ref Appearance);
            // Keeps an existing list rather than replacing it.
            if (lines == null)
            {
                lines = new List<iiaLine>();
            }
            m_editor = IOC.Resolve<IRTE>();
            // Each null-conditional step lets Init continue without an editor, scene window or
            // camera; m_rteCamera then stays null, the refresh handler is never subscribed and
            // nothing is drawn.
            m_rteCamera = m_editor?.GetWindow(Battlehub.RTCommon.RuntimeWindowType.Scene)?.Camera?.gameObject.AddComponent<Battlehub.RTCommon.RTECamera>();
            if (m_rteCamera != null)
            {
                m_rteCamera.CreateRenderersCache();

                // The buffer executes after Unity's forward transparent pass.
                m_rteCamera.Event = CameraEvent.AfterForwardAlpha;
                // OnCommandBufferRefresh fills this camera's buffer with the tape meshes whenever
                // the buffer is rebuilt.
                m_rteCamera.CommandBufferRefresh += OnCommandBufferRefresh;
                m_rteCamera.RefreshCommandBuffer();

            }
            // Routes the mouse delegates to the tape logic; before this point input is ignored.
            AddListenerHandle();
        }




        /// <summary>
        /// Builds a segment record with a cylinder mesh at the midpoint and a start square; OnClick
        /// calls it with equal points, so the first cylinder has zero length until OnMoving
        /// reshapes it.
        /// </summary>
        private iiaLine CreateLine(Vector3 startPos, Vector3 endPos)
        {
            if (Appearance == null)
            {
                return null;
            }
            float length = Vector3.Distance(startPos, endPos);
            Quaternion quaternion = Quaternion.Euler(startPos - endPos);

            Vector3 position = (startPos + endPos) / 2;
            // The label's layer is the runtime graphics layer plus the scene window's index, and
            // it is registered in the camera's renderers cache.
            iiaLine line = new iiaLine(m_rteCamera?.RenderersCache, m_editor.CameraLayerSettings.RuntimeGraphicsLayer + m_editor.GetWindow(RuntimeWindowType.Scene).Index);
            line.line = new iiaMesh();
            line.line.material = new Material(Shader.Find("Unlit/Color"));
            line.line.material.SetColor("_Color", lineColor);
            line.line.mesh = Appearance.CreateCylinderLine(length, 0.02f);
            line.line.matrix = Matrix4x4.TRS(position, quaternion, Vector3.one);
            line.startPos = new iiaMesh();
            line.startPos = CreateCube(startPos);
            // This stored length is what the label prints, with two decimals.
            line.length = length;
            return line;


        }

        /// <summary>
        /// Builds an endpoint square facing the camera, sized by the screen scale at pos;
        /// iiaLine.DrawMesh later rescales it to 0.2 of that scale.
        /// </summary>
        private iiaMesh CreateCube(Vector3 pos)
        {
            if (Appearance == null)
            {
                return null;
            }
            Quaternion quaternion = Camera.main.transform.rotation;
            iiaMesh cube = new iiaMesh()
            {
                material = new Material(Shader.Find("Hidden/RTCommon/UnlitColor")),
            };
            float scale = GraphicsUtility.GetScreenScale(pos, Camera.main);
            cube.mesh = Appearance.CreateSquareMesh(lineColor, 1f);
            cube.matrix = Matrix4x4.TRS(pos, quaternion, Vector3.one * scale);
            return cube;


        }

        private void RebuildCube(iiaMesh cube, Vector3 pos)
        {
            if (cube != null)
            {
                Quaternion quaternion = Camera.main.transform.rotation;
                cube.matrix = Matrix4x4.TRS(pos, quaternion, Vector3.one);
            }
        }

        /// <summary>
        /// Reshapes an existing segment in place: new length, midpoint and a rotation looking from
        /// end toward start, coloured by isEffective. Example: start (0,0,0), end (0,0,2) gives
        /// length 2 and midpoint (0,0,1).
        /// </summary>
        private void RebuildLine(iiaLine line, Vector3 startPos, Vector3 endPos, bool isEffective)
        {
            if (line != null)
            {
                float length = Vector3.Distance(startPos, endPos);
                Quaternion quaternion = Quaternion.LookRotation((startPos - endPos).normalized, Vector3.up);
                Vector3 position = (startPos + endPos) / 2;

                Color lineColor = isEffective == true ? this.lineColor : invalidColor;
                line.line.material.SetColor("_Color", lineColor);
                // The old cylinder is destroyed before a new one is made, otherwise every pointer
                // move would leave an orphaned mesh.
                if (line.line.mesh != null) GameObject.Destroy(line.line.mesh);
                line.line.mesh = Appearance.CreateCylinderLine(length, 0.02f);

                line.line.matrix = Matrix4x4.TRS(position, quaternion, Vector3.one);
                line.length = length;
            }
        }


        /// <summary>
        /// Frees every completed segment and the live one and empties the list; the list object
        /// itself is kept for reuse.
        /// </summary>
        private void DestoryLines()
        {
            if (lines != null)
            {
                lines.ForEach((line) => line?.Destroy());
                lines?.Clear();
            }
            if (currentLine != null)
            {
                currentLine.Destroy();
                currentLine = null;
            }
        }

        /// <summary>
        /// The live segment is never in lines, so for it only the resources are freed.
        /// </summary>
        private void DestoryLine(iiaLine line)
        {
            ClearLine(line);
            if (lines.Contains(line))
            {
                lines.Remove(line);
            }
        }

        private void ClearLine(iiaLine line)
        {
            line?.Destroy();
        }


        /// <summary>
        /// Records all completed segments and the live one into the camera's buffer; with the view
        /// off nothing is recorded, so the tape disappears.
        /// </summary>
        private void OnCommandBufferRefresh(IRTECamera camera)
        {
            if (tapelineSwitch == false)
            {
                return;
            }
            CommandBuffer commandBuffer = m_rteCamera.CommandBuffer;
            lines?.ForEach(line =>
            {
                line.DrawMesh(ref commandBuffer);
            });
            if (currentLine != null)
            {
                currentLine.DrawMesh(ref commandBuffer);
            }


        }




        /// <summary>
        /// Reverses Init: frees segments, disables input, unbinds the delegates and the refresh
        /// handler, then removes the camera component.
        /// </summary>
        public void Release()
        {
            DestoryLines();
            tapelineSwitch = false;
            RemoveListenerHandle();

            if (m_rteCamera != null)
            {
                m_rteCamera.CommandBufferRefresh -= OnCommandBufferRefresh;



            }
            GameObject.Destroy(m_rteCamera);
        }



        /// <summary>
        /// Rebuilds the buffer every frame while active, because label text, label placement and
        /// endpoint scale are only updated inside DrawMesh and depend on the current camera;
        /// skipped when CommandBufferOverride is set.
        /// </summary>
        public void Tick()
        {
            if (tapelineSwitch == false)
                return;
            if (m_rteCamera != null && m_rteCamera.CommandBufferOverride == null)
            {
                m_rteCamera.RefreshCommandBuffer();
            }

        }



        #region 辅助线相关逻辑
        private void AddListenerHandle()
        {
            OnClickCallBack += OnClick;
            OnMovingCallBack += OnMoving;
            OnRightClickCallBack += OnRightClick;
        }
        private void RemoveListenerHandle()
        {
            OnClickCallBack -= OnClick;
            OnMovingCallBack -= OnMoving;
            OnRightClickCallBack -= OnRightClick;
        }

        /// <summary>
        /// Clicks whose ray hits nothing are ignored. On a hit, the live segment, if any, gets an
        /// end square there, is finalised in the valid colour and stored, and the hit becomes the
        /// next start; a fresh zero-length live segment then begins. Example: hit A then hit B
        /// stores A→B and leaves a live segment at B.
        /// </summary>
        private void OnClick(Vector3 pos)
        {
            if (RayCast(pos))
            {
                if (currentLine != null)
                {
                    currentLine.endPos = CreateCube(currentPos);
                    RebuildLine(currentLine, startPos, currentPos, true);
                    lines.Add(currentLine);

                    startPos = currentPos;
                }
                else
                {
                    startPos = currentPos;
                }
                currentLine = CreateLine(startPos, currentPos);

            }


        }

        /// <summary>
        /// Discards the unfinished live segment; completed segments stay unless dimension mode
        /// consumes them.
        /// </summary>
        private void OnRightClick(Vector3 pos)
        {
            if (currentLine != null)
            {
                DestoryLine(currentLine);
                currentLine = null;
                if (lines != null)
                {
                    var count = lines.Count;
                }
            }
            // In dimension mode the right click ends the measurement: the chain's points become a
            // dimension that the host creates.
            if (PPointManager.Instance.IsEnabled && lines != null && lines.Count > 0)
            {
                // Points are the first segment's start plus every segment's end, so segments A→B
                // and B→C give [A, B, C].
                var points = new List<Vector3> { lines[0].startPos.matrix.GetPosition() };
                lines.ForEach(line => points.Add(line.endPos.matrix.GetPosition()));
                var dimension = new DimensionObject { ObjType = ObjectTypes.Dimension, ViewPortType = ViewPortType.View3D };
                dimension.PPoints = points.ConvertAll(p => new IIAVector3(p.x, p.y, p.z)).ToArray();
                // Hands the dimension to the host, then clears the tape so the next click starts a
                // new chain.
                ShareMemoryMsgManager.Instance.CreateObjectMsg.WillCreateObjectsUnity(new BaseObject[] { dimension });
                DestoryLines();
            }
        }

        /// <summary>
        /// Stretches the live segment toward the pointer; the ray test only picks the colour, red
        /// while nothing is hit.
        /// </summary>
        private void OnMoving(Vector3 pos)
        {
            if (currentLine != null)
            {
                RebuildLine(currentLine, startPos, currentPos, RayCast(pos));
            }

        }


        /// <summary>
        /// Returns true and stores the hit in currentPos when the screen ray hits a collider. On a
        /// miss with a live segment it still moves currentPos onto the plane through startPos
        /// perpendicular to the camera's forward, so the end keeps following the cursor.
        /// </summary>
        private bool RayCast(Vector3 pos)
        {
            Ray ray = Camera.main.ScreenPointToRay(pos);
            if (Physics.Raycast(ray, out RaycastHit hitInfo))
            {
                GameObject obj = hitInfo.collider.gameObject;
                currentPos = hitInfo.point;
                return true;
            }
            else
            {
                if (currentLine != null)
                {
                    Vector3 normal = Camera.main.transform.forward;
                    // Depth of startPos along the view direction; example: camera at origin
                    // looking along +Z and startPos (1,0,5) give 5.
                    float dis = Mathf.Abs(Vector3.Dot(startPos - Camera.main.transform.position, normal));
                    currentPos = Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, dis));
                }
            }
            return false;
        }

        /// <summary>
        /// Pointer moves reach OnMoving only while the view is on.
        /// </summary>
        public void OnMouseMoving(Vector3 pos)
        {
            if (tapelineSwitch)
            {
                OnMovingCallBack?.Invoke(pos);

            }
        }

        #endregion

        #region Line
        /// <summary>
        /// One measured segment: cylinder mesh, start and end squares, its length and a TextMeshPro
        /// label GameObject. The label is a scene object registered in the camera's renderers
        /// cache, while the meshes are drawn only through the command buffer.
        /// </summary>
        internal class iiaLine
        {
            private GameObject textMeshObj;


            private IRenderersCache rendererCache;
            public TextMeshPro textMeshPro;

            public iiaMesh line;
            public iiaMesh startPos;
            public iiaMesh endPos;
            public float length;
            public iiaLine(IRenderersCache cache, int layer)
            {
                rendererCache = cache;
                textMeshObj = new GameObject();
                textMeshObj.name = "textMesh";
                textMeshPro = textMeshObj.GetOrAddComponent<TextMeshPro>();
                textMeshPro.alignment = TextAlignmentOptions.Center;
                textMeshPro.horizontalAlignment = HorizontalAlignmentOptions.Center;
                textMeshPro.verticalAlignment = VerticalAlignmentOptions.Middle;
                // A zero font size keeps the label from showing until DrawMesh sizes it from the
                // screen scale.
                textMeshPro.fontSize = 0f;
                textMeshObj.GetComponent<RectTransform>().sizeDelta = new Vector2(3, 1);


                // length is still zero here, so the label reads 0.00 until DrawMesh updates it.
                textMeshPro.text = length.ToString("f2");

                textMeshObj.layer = layer;
                if (rendererCache != null)
                {
                    Renderer[] textRenderers = textMeshObj.GetComponents<Renderer>();
                    // Registers the label's renderers and refreshes the cache so it includes the
                    // new object.
                    rendererCache.Add(textRenderers, false, true);
                    rendererCache.Refresh();
                }



            }

            /// <summary>
            /// Unregisters and destroys the label, then frees each mesh and material.
            /// </summary>
            public void Destroy()
            {

                if (rendererCache != null && textMeshObj != null)
                {
                    Renderer[] textRenderers = textMeshObj.GetComponents<Renderer>();
                    if (textRenderers != null)
                    {
                        rendererCache.Remove(textRenderers);
                        rendererCache.Refresh();
                        GameObject.Destroy(textMeshObj);
                    }
                }
                line?.Destory();
                startPos?.Destory();
                endPos?.Destory();
            }

            /// <summary>
            /// Runs on every buffer rebuild: draws the cylinder, refreshes the label text, places
            /// the label at the midpoint turned along the camera-to-midpoint direction with font
            /// size twice the screen scale. Endpoint squares are turned to the camera and rescaled
            /// to 0.2 of the screen scale each time, keeping a steady on-screen size as the camera
            /// moves.
            /// </summary>
            public void DrawMesh(ref CommandBuffer commandBuffer)
            {
                line?.DrawMesh(ref commandBuffer);

                textMeshPro.text = length.ToString("f2");
                if (line != null)
                {
                    var position = line.matrix.GetPosition();
                    Quaternion quaternion = Quaternion.LookRotation(position - Camera.main.transform.position, Vector3.up);
                    textMeshObj.transform.SetPositionAndRotation(position, quaternion);
                    textMeshPro.fontSize = GraphicsUtility.GetScreenScale(position, Camera.main) * 2;


                }

                if (startPos != null)
                {
                    var scale = GraphicsUtility.GetScreenScale(startPos.matrix.GetPosition(), Camera.main) * 0.2f;
                    Quaternion rotation = Camera.main.transform.rotation;
                    var matrix = Matrix4x4.TRS(startPos.matrix.GetPosition(), rotation, Vector3.one * scale);
                    startPos.matrix = matrix;
                    startPos.DrawMesh(ref commandBuffer);
                }

                if (endPos != null)
                {
                    var scale = GraphicsUtility.GetScreenScale(endPos.matrix.GetPosition(), Camera.main) * 0.2f;
                    Quaternion rotation = Camera.main.transform.rotation;
                    var matrix = Matrix4x4.TRS(endPos.matrix.GetPosition(), rotation, Vector3.one * scale);
                    endPos.matrix = matrix;
                    endPos.DrawMesh(ref commandBuffer);
                }
            }
        }
        #endregion

        #region Mesh
        /// <summary>
        /// A mesh, material and world matrix drawn through a command buffer; nothing is drawn while
        /// mesh or material is missing.
        /// </summary>
        internal class iiaMesh
        {
            public Mesh mesh;
            public Material material;
            public Matrix4x4 matrix;


            public void DrawMesh(ref CommandBuffer commandBuffer)
            {
                if (mesh != null && material != null)
                {
                    commandBuffer.DrawMesh(mesh, matrix, material, submeshIndex: 0, shaderPass: 0);
                }
            }
            /// <summary>
            /// Destroys the mesh and material objects it holds; the matrix needs no cleanup.
            /// </summary>
            public void Destory()
            {
                if (mesh != null)
                {
                    GameObject.Destroy(mesh);
                }
                if (material != null)
                {
                    GameObject.Destroy(material);
                }

            }
        }





        #endregion
    }
}
