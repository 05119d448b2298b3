/*
 * Connects a camera data object to a Unity scene entity and keeps both a streamed image and an
 * on-scene view footprint in step with that data. CreateObj builds the model, the three overlay
 * mesh objects and the dome material. RefreshObject then rebuilds, in order, the render target and
 * native receiver, the hidden Camera that draws into it, the colors and capture spotlight, and the
 * shared exposure settings. A coroutine renders that camera at intervals, either directly or
 * through a cubemap and dome shader when fisheye is on, and copies the result into a texture owned
 * by a native receiver. In Simulation edit mode, Tick casts rays against the IIAScene layer along
 * the frustum edges and grid lines to rebuild the footprint fill, outline, grid meshes and angle
 * labels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Battlehub.RTCommon;
using System.Collections;
using LorviZa.Model;
using GarvoLio.Data;
using LorviZa.View3D;
using UnityEngine.Rendering.Universal;
using System;
using TMPro;
using UnityEngine.UI;

namespace LorviZa.View3D
{
    public class CameraEntity : TransformEntity
    {
        /// <summary>
        /// Render target that cameraDisplay draws into and that the fisheye blit writes to;
        /// recreated 1920 pixels wide by each CreateOrRefreshCookie and released in Destroy.
        /// </summary>
        private RenderTexture cookie;
        /// <summary>
        /// Created on demand by CreateOrRefreshCameraDisplay and left disabled, so it renders only
        /// when RenderTextureTask calls it.
        /// </summary>
        public Camera cameraDisplay;

        /// <summary>
        /// Same size as cookie; its native texture pointer is handed to the native receiver, and
        /// OutputTextureImage copies cookie into it after each render.
        /// </summary>
        private Texture2D receiverImage;
        /// <summary>
        /// IntPtr.Zero means no receiver exists yet or it was deleted; RenderTextureTask renders
        /// only when this is non-zero and the native status check passes.
        /// </summary>
        private IntPtr receiver = IntPtr.Zero;   // 接收器

        /// <summary>
        /// Seconds the render loop waits after each pass, so the camera renders at most about five
        /// times a second.
        /// </summary>
        private float renderTime = 0.2f;
        /// <summary>
        /// Kept so the running render loop can be stopped in Destroy and before a new receiver
        /// replaces the old one.
        /// </summary>
        private NewCoroutine renderTask;

        /// <summary>
        /// Label rectangles keyed by grid hit index, created on demand by updateViewInfo and hidden
        /// when their point is not shown.
        /// </summary>
        private Dictionary<int, RectTransform> angleGroup = new Dictionary<int, RectTransform>();

        private TextMeshProUGUI listNameText;
        private Volume volume;
        private Light light;

        /// <summary>
        /// Spotlight cookie built by GetTexture; captureRatio holds the aspect it was built for,
        /// with -1 meaning none has been built.
        /// </summary>
        private Texture2D capture;
        private float captureRatio = -1;

        /// <summary>
        /// SurfaceTick adds each frame's delta time here and rebuilds the overlays only once it
        /// passes surfaceInterval, then resets it to zero.
        /// </summary>
        private float surfaceTickTime = 0;
        private float surfaceInterval = 0.1f;

        private GameObject triangleObj;                             // 三角形父物件
        private GameObject triangleLineObj;                         // 三角形線條物件
        private GameObject triangleMeshObj;                         // 三角形網格物件
        private Mesh triangleMesh;
        private Mesh triangleLineMesh;
        private Mesh triangleMeshMesh;
        private Material triangleLineMaterial;
        private Material triangleMaterial;
        /// <summary>
        /// Local-space frustum points refreshed by SurfaceTick: the four far corners at z = 10 in
        /// the order top-left, top-right, bottom-right, bottom-left, then the apex at the origin.
        /// </summary>
        private Vector3[] stum = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
        /// <summary>
        /// Each sampled edge gets detectionCount + 1 points, so 121 rays per edge.
        /// </summary>
        private int detectionCount = 120;                        // 三角形每個邊的偵測數量
        /// <summary>
        /// Vertex 0 is the apex and each of the four frustum edges appends 121 ray samples, giving
        /// 485 vertices shared by the fill and outline meshes.
        /// </summary>
        private List<Vector3> triangleVertices = new List<Vector3>();
        private List<int> triangleTriangles = new List<int>();
        private List<int> triangleLineTriangles = new List<int>();
        private List<Vector3> triangleMeshVertices = new List<Vector3>();
        private List<int> triangleMeshTriangles = new List<int>();
        private List<Vector2> stums = new List<Vector2>(4);

        /// <summary>
        /// One entry per grid sample from GetMeshViewMsg: the hit point in local space, the surface
        /// normal, and the world ray direction.
        /// </summary>
        private List<Vector3[]> meshViewMsgs = new List<Vector3[]>();
        private List<TextMeshProUGUI> viewMsgTexts = new List<TextMeshProUGUI>();
        private List<RectTransform> viewMsgRects = new List<RectTransform>();

        /// <summary>
        /// Built anew on each read; only None, Move and Rotate are mapped, so no other runtime tool
        /// has a handle for this entity.
        /// </summary>
        protected override Dictionary<RuntimeTool, EntityHandleTool> usefulToolList
        {
            get
            {
                Dictionary<RuntimeTool, EntityHandleTool> toolList = new Dictionary<RuntimeTool, EntityHandleTool>();
                toolList.Add(RuntimeTool.None, EntityHandleTool.None);
                toolList.Add(RuntimeTool.Move, EntityHandleTool.GeneralMove);
                toolList.Add(RuntimeTool.Rotate, EntityHandleTool.GeneraRotate);

                return toolList;
            }
        }

        //default property
        private GraphicsDeviceType deviceType = SystemInfo.graphicsDeviceType;

        /// <summary>
        /// Copy of CameraInfo.FishEye taken at the last cookie refresh; RenderTextureTask uses it
        /// to pick the direct or cubemap path.
        /// </summary>
        private bool m_Fisheye;
        /// <summary>
        /// 2048-pixel cube render target that exists only while m_Fisheye is true; released when
        /// fisheye is turned off or the entity is destroyed.
        /// </summary>
        private RenderTexture _cubemapFbo;
        private Material _cubemapToDomeMaterial;
        /// <summary>
        /// Passed to the dome material as _Horizon on every fisheye render.
        /// </summary>
        private float horizon = 185;
        /// <summary>
        /// Fisheye output size worked out in CreateOrRefreshCookie; the width feeds the _Ratio
        /// value given to the dome material.
        /// </summary>
        private int fisheyeDstWidth;
        private int fisheyeDstHeight;
        private bool isDiagonal;
        /// <summary>
        /// Set to 63 in CreateObj, which has bits 0 to 5 set, so RenderToCubemap draws all six cube
        /// faces.
        /// </summary>
        private int faceMask;
        /// <summary>
        /// Result of GetViewMeshInfo stored by SurfaceTick2 and read by updateViewInfo, which uses
        /// the hit list and ray list.
        /// </summary>
        private (List<Vector3>, List<int>, List<int>, List<RaycastHit>, List<Ray>, double, float) meshInfo;
        /// <summary>
        /// Shared ray and hit values written by GetMaxDistance and updateViewInfo.
        /// </summary>
        private Ray ray;
        private RaycastHit hit;

        /// <summary>
        /// Explicit cast of the base data; it throws InvalidCastException when data is some other
        /// BaseObject type.
        /// </summary>
        private CameraObject m_data => (CameraObject)data;
        /// <summary>
        /// Native receiver handle for outside callers; IntPtr.Zero until the first cookie refresh
        /// and again after Destroy.
        /// </summary>
        public IntPtr Receiver => receiver;

        /// <summary>
        /// A data object of the wrong type is only logged here; the entity is still built, and
        /// later reads of m_data would throw.
        /// </summary>
        public CameraEntity(BaseObject data) : base(data) {
            if (!(data is CameraObject))
            {
                Debug.LogError("data type is not type of CameraObject");
                return;
            }
        }

        // 初始化
        public override void Init()
        {
            // Expects _model to hold a TextMeshPro child, which must exist by the time Init runs;
            // the name label is filled in and then hidden.
            base.Init();

            TextMeshPro nametext = _model.GetComponentInChildren<TextMeshPro>();
            nametext.text = data.ObjName;
            nametext.color = Color.green;
            nametext.gameObject.SetActive(false);
        }

        // 實體
        public override void Destroy()
        {
            // The render loop is stopped first so it cannot render into cookie or signal the
            // receiver after they are released below.
            if (Tools.Instance != null)
            {
                Tools.Instance.StopCoroutine(this, renderTask);
            }
            // The native receiver is deleted and the handle cleared so Receiver reports no
            // receiver after teardown.
            UnityCommunicationNativeManager.Instance.DeleteTextureReceiver(receiver);
            receiver = IntPtr.Zero;
            CameraEntityWidget.Instance.RemoveTexture(this);
            // Releases GPU memory held by the render target; cookie exists only after
            // CreateOrRefreshCookie has run.
            cookie.Release();
            cookie = null;
            cameraDisplay = null;
            if (triangleObj != null)
            {
                // Each overlay's GameObject and its Mesh are destroyed separately, because a Mesh
                // created with new Mesh() is an asset that outlives the object using it.
                GameObject.Destroy(triangleObj);
                GameObject.Destroy(triangleMesh);
                triangleObj = null;
                triangleMesh = null;
            }
            if (triangleLineObj != null)
            {
                GameObject.Destroy(triangleLineObj);
                GameObject.Destroy(triangleLineMesh);
                triangleLineObj = null;
                triangleLineMesh = null;
            }

            if (triangleMeshObj != null)
            {
                GameObject.Destroy(triangleMeshObj);
                GameObject.Destroy(triangleMeshMesh);
                triangleMeshObj = null;
                triangleMeshMesh = null;
            }

            // Label rectangles belong to the widget canvas, not to this entity's hierarchy, so
            // they are destroyed one by one here.
            if (viewMsgTexts != null && viewMsgTexts.Count > 0)
            {
                foreach (var item in viewMsgRects)
                {
                    if (item)
                    {
                        item.gameObject.SetActive(false);
                        GameObject.Destroy(item.gameObject);
                    }
                }
                viewMsgRects.Clear();
                viewMsgTexts.Clear();
            }

            if (_cubemapFbo != null)
            {
                _cubemapFbo.Release();
                _cubemapFbo = null;
            }
            // After these lists are set to null, Tick must not run again, since SurfaceTick clears
            // and fills them.
            triangleVertices = null;
            triangleTriangles = null;
            triangleLineTriangles = null;
            triangleMeshVertices = null;
            triangleMeshTriangles = null;
            stums = null;
            meshViewMsgs = null;
            base.Destroy();
        }

        #region 畫三角形

        /// <summary>
        /// 建立三角形線條
        /// </summary>
        private void CreateTriangleLines()
        {
            // Shader.Find needs the shader included in the build. ZTest Less with ZWrite off draws
            // the lines only where they are in front of existing depth, without hiding anything
            // drawn after them.
            triangleLineMaterial = new Material(Shader.Find("Unlit/LineBillboard2"));
            triangleLineMaterial.SetFloat("_Scale", 1);
            triangleLineMaterial.SetInt("_HandleZTest", (int)UnityEngine.Rendering.CompareFunction.Less);
            triangleLineMaterial.SetFloat("_ZWrite", 0);

            // Each overlay is a child of the entity at local zero with no rotation, so the
            // local-space points that the raycasts produce line up with the camera.
            triangleLineObj = new GameObject("Surface_Triangle");
            triangleLineMesh = new Mesh();
            triangleLineObj.layer = LayerMask.NameToLayer("IIASurfaceLayer");
            triangleLineObj.transform.SetParent(gameObject.transform);
            triangleLineObj.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);

            MeshFilter filter = triangleLineObj.AddComponent<MeshFilter>();
            MeshRenderer renderer = triangleLineObj.AddComponent<MeshRenderer>();

            renderer.receiveShadows = false;
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            renderer.material = triangleLineMaterial;

            filter.sharedMesh = triangleLineMesh;

            // Placeholder color; SetModelColor overwrites it with the appearance color on every
            // appearance refresh.
            triangleLineMaterial.color = new Color(0.0f, 1.0f, 0.5723f);
        }

        /// <summary>
        /// 建立三角形網格
        /// </summary>
        private void CreateTriangleMeshs()
        {
            // Grid-line object; it uses triangleLineMaterial, so CreateTriangleLines must run
            // first, and the grid follows the same color as the outline.
            triangleMeshObj = new GameObject("Surface_Triangle");
            triangleMeshMesh = new Mesh();
            triangleMeshObj.layer = LayerMask.NameToLayer("IIASurfaceLayer");
            triangleMeshObj.transform.SetParent(gameObject.transform);
            triangleMeshObj.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);

            MeshFilter filter = triangleMeshObj.AddComponent<MeshFilter>();
            MeshRenderer renderer = triangleMeshObj.AddComponent<MeshRenderer>();

            renderer.receiveShadows = false;
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            renderer.material = triangleLineMaterial;

            filter.sharedMesh = triangleMeshMesh;

            triangleLineMaterial.color = new Color(0.0f, 1.0f, 0.5723f);
        }

        /// <summary>
        /// 建立三角形
        /// </summary>
        private void CreateTriangles()
        {
            // Fill mesh for the frustum footprint; culling is turned off so the fan shows from
            // both sides, and ZWrite off keeps it from hiding objects behind it.
            triangleMaterial = new Material(Shader.Find("Battlehub/RTHandles/Models/AxisShader"));

            triangleObj = new GameObject("Surface_Triangle");
            triangleMesh = new Mesh();
            triangleObj.layer = LayerMask.NameToLayer("IIASurfaceLayer");
            triangleObj.transform.SetParent(gameObject.transform);
            triangleObj.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);

            MeshFilter filter = triangleObj.AddComponent<MeshFilter>();
            MeshRenderer renderer = triangleObj.AddComponent<MeshRenderer>();

            renderer.receiveShadows = false;
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            renderer.material = triangleMaterial;

            filter.sharedMesh = triangleMesh;

            triangleMaterial.SetFloat("_ZWrite", 0);
            triangleMaterial.SetInt("_Cull", 0);    //Cull Off
            triangleMaterial.color = new Color(0.0f, 1.0f, 0.5723f);
        }
        #endregion

        /// <summary>
        /// Runs every frame; the overlay rebuild inside SurfaceTick happens only once per
        /// surfaceInterval.
        /// </summary>
        public override void Tick()
        {
            base.Tick();
            SurfaceTick(surfaceInterval);
        }

        /// <summary>
        /// Builds the entity's scene objects after the base class has created _gameObject; when
        /// that object is null nothing below runs and the callback is never invoked.
        /// </summary>
        public override void CreateObj(Action<object> callback)
        {
            base.CreateObj(callback);
            if (_gameObject != null)
            {
                // First Volume in the scene; CreateOrRefreshImage writes to its profile, so the
                // scene must contain one and every camera entity shares it.
                volume = (Volume)GameObject.FindObjectOfType(typeof(Volume));
                var res = (GameObject)Resources.Load("CameraAsset");
                _model = GameObject.Instantiate(res);
                _model.transform.SetParent(_gameObject.transform);
                _model.transform.localPosition = Vector3.zero;
                _model.transform.localRotation = Quaternion.identity;
                _model.name = "model";

                // CreateTriangleLines must come before CreateTriangleMeshs because the grid object
                // reuses the line material.
                CreateTriangles();
                CreateTriangleLines();
                CreateTriangleMeshs();

                if (!_cubemapToDomeMaterial)
                {
                    // Created once per entity and kept across refreshes; RenderTextureTask uses it
                    // for the cubemap-to-dome blit.
                    _cubemapToDomeMaterial = new Material(Shader.Find("Avante/CubemapToDome"));
                }
                faceMask = 63;

                //Change Material RenderQueue
                var renders = _model.GetComponentsInChildren<MeshRenderer>();
                if (renders != null && renders.Length > 0)
                {
                    foreach (var item in renders)
                    {
                        (item as MeshRenderer).material.renderQueue = 3000; //大於Transparent 透明
                    }
                }

                // Reparents under the parent entity's object, when one exists, before the caller
                // gets the new object through the callback.
                if (this.Parent != null)
                {
                    _gameObject.transform.SetParent(this.Parent.gameObject.transform);
                }
                callback?.Invoke(_gameObject);
            }
        }

        /// <summary>
        /// Rebuilds the render target, the fisheye cube target and the receiver texture from
        /// CameraInfo, then replaces the native receiver and restarts the render loop. It must run
        /// before CreateOrRefreshCameraDisplay, which binds the new cookie.
        /// </summary>
        private void CreateOrRefreshCookie()
        {
            CameraInformation cameraInfo = m_data.CameraInfo;

            float ratio = cameraInfo.PixelCountX / cameraInfo.PixelCountY;
            // The width is fixed at 1920 and the height follows the ratio, so a ratio of 1.5 gives
            // a 1920x1280 cookie.
            var width = 1920;
            var height = (int)(width / ratio);
            
            if (m_Fisheye != m_data.CameraInfo.FishEye)
            {
                m_Fisheye = m_data.CameraInfo.FishEye;
            }
            if (!m_Fisheye)
            {
                if (_cubemapFbo != null)
                {
                    _cubemapFbo.Release();
                    _cubemapFbo = null;
                }
            }
            else
            {
                // A new cube render target is created on every fisheye refresh. The previous
                // _cubemapFbo is released before it is replaced.
                if (_cubemapFbo != null)
                {
                    _cubemapFbo.Release();
                }
                _cubemapFbo = new RenderTexture(2048, 2048, 24, RenderTextureFormat.ARGB32)
                {
                    dimension = UnityEngine.Rendering.TextureDimension.Cube
                };

                // This one lens name switches on diagonal fisheye output; every other lens uses
                // the full cube width and height.
                if (cameraInfo.LensName == "FE185C057HA-1")
                {
                    isDiagonal = true;

                    // Both cube sides are 2048, so the GCD is 2048, d and e are 1, ds is sqrt(2048
                    // * 2048 / 2) ≈ 1448.15, and both target sizes become 1448.
                    var gcd = CalcGCD(_cubemapFbo.width, _cubemapFbo.height);

                    int d = (int)((float)_cubemapFbo.width / gcd);
                    int e = (int)((float)_cubemapFbo.height / gcd);
                    float ds = Mathf.Sqrt((float) _cubemapFbo.width * _cubemapFbo.width/ (Mathf.Pow(d, 2) + Mathf.Pow(e, 2)));
                    fisheyeDstWidth = (int)(ds * d);
                    fisheyeDstHeight = (int)(ds * e);
                }
                else
                {
                    isDiagonal = false;
                    fisheyeDstWidth = _cubemapFbo.width;
                    fisheyeDstHeight = _cubemapFbo.height;
                }
            }

            // The old render target is released before a new one replaces it;
            // cameraDisplay.targetTexture is pointed at the new one in
            // CreateOrRefreshCameraDisplay.
            if (cookie != null)
            {
                cookie.Release();
            }
            cookie = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
            cookie.wrapMode = TextureWrapMode.Clamp;
            cookie.useMipMap = false;
            cookie.filterMode = FilterMode.Bilinear;

            // The previous receiver texture is destroyed so each refresh leaves only one texture
            // of the current size.
            if (receiverImage != null)
            {
                GameObject.Destroy(receiverImage);
            }
            // On Direct3D11 the format matches the ARGB32 render target so Graphics.CopyTexture
            // can copy GPU to GPU; other APIs fill an RGBA32 texture through ReadPixels.
            if (deviceType == GraphicsDeviceType.Direct3D11)
            {
                // 此為Direct3D11 處理
                receiverImage = new Texture2D(width, height, TextureFormat.ARGB32, false);
            }
            else
            {
                // 否則為其他處理
                receiverImage = new Texture2D(width, height, TextureFormat.RGBA32, false);
            }

            receiverImage.filterMode = FilterMode.Bilinear;
            receiverImage.wrapMode = TextureWrapMode.Clamp;
            // Apply uploads the empty texture so it has a GPU resource before its native pointer
            // is taken below.
            receiverImage.Apply();

            // An existing receiver means an old render loop may be running; both are torn down
            // before the new receiver is created.
            if (receiver != IntPtr.Zero)
            {
                Tools.Instance.StopCoroutine(this, renderTask);

                UnityCommunicationNativeManager.Instance.DeleteTextureReceiver(receiver);
            }

            // 取得接收器
            receiver = UnityCommunicationNativeManager.Instance.CreateTextureReceiver(receiverImage.GetNativeTexturePtr(), width, height);
            renderTask = Tools.Instance.StartCoroutine(this, RenderTextureTask());
        }

        //  輸出影像
        private void OutputTextureImage()
        {
            // Copies the latest cookie into receiverImage. The non-Direct3D11 branch makes cookie
            // the active target for ReadPixels and then restores whatever target was active
            // before.
            if (deviceType == GraphicsDeviceType.Direct3D11)
            {
                Graphics.CopyTexture(cookie, receiverImage);
            }
            else
            {
                RenderTexture lastTexture = RenderTexture.active;
                RenderTexture.active = cookie;
                receiverImage.ReadPixels(new Rect(0, 0, receiverImage.width, receiverImage.height), 0, 0);
                receiverImage.Apply();
                RenderTexture.active = lastTexture;
            }
        }

        #region ====Camera Function====

        // 顯示相關
        private void CreateOrRefreshCameraDisplay()
        {
            // The display camera is created once as a child at the entity's origin and then only
            // updated.
            if (cameraDisplay == null)
            {
                GameObject cameraDisplayGo = new GameObject("component");
                cameraDisplay = cameraDisplayGo.AddComponent<Camera>();

                cameraDisplayGo.transform.parent = gameObject.transform;
                cameraDisplayGo.transform.localPosition = Vector3.zero;
                cameraDisplayGo.transform.localRotation = Quaternion.identity;

                // Removes the ContentArea and contentlayout layers from what this camera draws.
                cameraDisplay.cullingMask &= ~((1 << LayerMask.NameToLayer("ContentArea")) | (1 << LayerMask.NameToLayer("contentlayout")));
                cameraDisplay.targetDisplay = 8; // 設定 Display-9 為 截圖影像

                // Physical properties make the field of view come from focalLength and sensorSize
                // instead of fieldOfView.
                cameraDisplay.usePhysicalProperties = true;
                // Disabled so Unity does not render it each frame; RenderTextureTask calls Render
                // or RenderToCubemap itself.
                cameraDisplay.enabled = false;

                // URP settings: post-processing on, and only volumes on the IIACameraVolume layer
                // affect this camera.
                var data = CameraExtensions.GetUniversalAdditionalCameraData(cameraDisplay);
                data.renderPostProcessing = true;
                data.volumeLayerMask = 1 << LayerMask.NameToLayer("IIACameraVolume");
            }

            //比例
            if (cookie.width == 0 || cookie.height == 0)
            {
                return;
            }

            cameraDisplay.targetTexture = cookie;
            // Horizontal gate fit keeps the sensor width as the reference, so the horizontal field
            // of view comes from SensorSizeX and the focal length.
            cameraDisplay.gateFit = Camera.GateFitMode.Horizontal;

            //感測器設定
            var cameraInfo = m_data.CameraInfo;
            cameraDisplay.sensorSize = new Vector2(cameraInfo.SensorSizeX, cameraInfo.SensorSizeY);
            // The focal length is held between the wide and tele limits, for example 3 with limits
            // 4 and 12 gives 4; Math.Clamp throws if the wide value exceeds the tele value.
            cameraDisplay.focalLength = Math.Clamp(cameraInfo.FocalLenght, cameraInfo.FocalLengthWide, cameraInfo.FocalLengthTele);

        }

        #endregion

        /// <summary>
        /// Full refresh in a fixed order: render target and receiver, then the camera that binds
        /// it, then colors and capture light (which need cameraDisplay), then exposure.
        /// </summary>
        protected override void RefreshObject(BaseObject data = null)
        {
            base.RefreshObject(data);
            CreateOrRefreshCookie();
            CreateOrRefreshCameraDisplay();
            RefreshAppearance();
            CreateOrRefreshImage();
        }

        /// <summary>
        /// 不改變 Property 
        /// </summary>
        /// <param name="data"></param>
        public void RefreshEntityWithoutProperty(BaseObject data = null) {
            base.RefreshObject(data);
            CreateOrRefreshCameraDisplay();
            RefreshAppearance();
            CreateOrRefreshImage();
        }

        /// <summary>
        /// Uses the first ColorAdjustments override in the shared scene volume; if there is none,
        /// nothing changes.
        /// </summary>
        private void CreateOrRefreshImage()
        {
            var com = volume.profile.components;
            ColorAdjustments colorAdjustments = null;
            foreach (var item in com)
            {
                if (item is ColorAdjustments)
                {
                    colorAdjustments = item as ColorAdjustments;
                    break;
                }
            }
          
            if (colorAdjustments != null)
            {
                // In Simulation mode the exposure override is turned off; otherwise it follows the
                // camera's auto-exposure flag, with Compensation 1 giving 0 EV and 2 giving +1 EV.
                // Since the volume is shared, the last entity to call this sets the value.
                if (editModeType == EditModeType.Simulation)
                {
                    colorAdjustments.postExposure.overrideState = false;
                }
                else
                {
                    colorAdjustments.postExposure.overrideState = m_data.CameraImage.UseAutoExposure;
                    colorAdjustments.postExposure.value = m_data.CameraImage.Compensation - 1;
                }
            }
        }

        /// <summary>
        /// Endless loop run by Tools; each pass waits for the end of the frame, and only while
        /// runState is set and cameraDisplay exists does it render, push the image, and wait
        /// renderTime.
        /// </summary>
        private IEnumerator RenderTextureTask()
        {
            while (true)
            {
                //渲染等待
                yield return new WaitForEndOfFrame();
                if (runState)
                {
                    if (cameraDisplay != null)
                    {
                        // Rendering and output happen only when the native side reports the
                        // receiver ready; otherwise the pass just waits renderTime.
                        if (receiver != IntPtr.Zero && UnityCommunicationNativeManager.Instance.GetTextureReceiverStatus(receiver))
                        {
                            if (!m_Fisheye) {
                                cameraDisplay.Render();
                            }
                            else
                            {
                                // Stereo separation is zeroed for the mono cubemap capture and
                                // restored afterwards, so the camera's own setting is left
                                // unchanged.
                                float tmp = cameraDisplay.stereoSeparation;
                                cameraDisplay.stereoSeparation = 0f;
                                cameraDisplay.RenderToCubemap(_cubemapFbo, faceMask, Camera.MonoOrStereoscopicEye.Mono);
                                cameraDisplay.stereoSeparation = tmp;

                                // Dome parameters are set on every frame because the entity's
                                // rotation and the pixel aspect can change between renders.
                                _cubemapToDomeMaterial.SetInt("_IsFulldome", 1);
                                _cubemapToDomeMaterial.SetFloat("_Horizon", horizon);
                                _cubemapToDomeMaterial.SetFloat("_DomeTilt", 90);
                                _cubemapToDomeMaterial.SetInt("_Masked", 1);
                                // The entity's world rotation is passed as raw quaternion
                                // components x, y, z, w.
                                _cubemapToDomeMaterial.SetVector("_Rotation", new Vector4(
                                    gameObject.transform.rotation.x,
                                    gameObject.transform.rotation.y,
                                    gameObject.transform.rotation.z,
                                    gameObject.transform.rotation.w
                                    ));

                                _cubemapToDomeMaterial.SetInt("_IsFillR", 0);
                                _cubemapToDomeMaterial.SetInt("_Diagonal", isDiagonal? 1 : 0);
                                // The aspect uses a float divisor, so for example 1920 by 1080
                                // pixels gives about 1.778.
                                _cubemapToDomeMaterial.SetFloat("_Aspect", m_data.CameraInfo.PixelCountX / (float)m_data.CameraInfo.PixelCountY);
                                // _Ratio is the cubemap width over fisheyeDstWidth, for example
                                // 2048 / 1448 ≈ 1.414 for the diagonal lens and 1 for other
                                // fisheye lenses.
                                _cubemapToDomeMaterial.SetFloat("_Ratio", (float)_cubemapFbo.width / fisheyeDstWidth);
                                // Converts the cube faces into the 2D fisheye image inside cookie,
                                // which OutputTextureImage then copies like any direct render.
                                Graphics.Blit(_cubemapFbo, cookie, _cubemapToDomeMaterial);
                            }

                            // Output Image
                            OutputTextureImage();

                            // Signals the native plugin on the render thread through the callback
                            // pointer returned by the manager, with event id 0, after the image
                            // has been copied.
                            GL.IssuePluginEvent(UnityCommunicationNativeManager.Instance.OutputTextureImage(), 0);
                        }
                        yield return new WaitForSeconds(renderTime);
                    }
                }

            }
        }

        /// <summary>
        /// 設定外觀
        /// </summary>
        public void RefreshAppearance()
        {
            if (light != null)
            {
                light.enabled = false;
            }

            SetModelColor();
        }

        /// <summary>
        /// At 60 frames per second each frame adds about 0.0167 s, so the overlays rebuild about
        /// every seventh frame, after more than 0.1 s has built up.
        /// </summary>
        private void SurfaceTick(float interval)
        {
            surfaceTickTime += Time.deltaTime;
            if (surfaceTickTime <= interval)
            {
                return;
            }
            if (editModeType == EditModeType.Simulation)
            {
                // light is created in CaptureArea, which is reached through RefreshAppearance, and
                // stays null until then.
                if (light != null) light.enabled = m_data.CameraAppearance.CapArea && !data.Hide;
            }
            else
            {
                if (light != null) light.enabled = !data.Hide;
            }
            // All angle labels are hidden on every rebuild; only those that pass the visibility
            // checks below are shown again.
            foreach (var item in viewMsgRects)
            {
                item.gameObject.SetActive(false);
            }
            surfaceTickTime = 0;
            // Outside Simulation mode, or when the data is hidden, all three overlays are hidden
            // and no rays are cast.
            if (editModeType != EditModeType.Simulation || data.Hide)
            {
                triangleLineObj.SetActive(false);
                triangleMeshObj.SetActive(false);
                triangleObj.SetActive(false);
                return;
            }
            var cameraAppearance = m_data.CameraAppearance;
            // With all four appearance options off, nothing is drawn.
            if (!cameraAppearance.CapArea && !cameraAppearance.Line && cameraAppearance.Mesh == "-" && !cameraAppearance.Triangle)
            {
                triangleLineObj.SetActive(false);
                triangleMeshObj.SetActive(false);
                triangleObj.SetActive(false);
                return;
            }

            var cameraInfo = m_data.CameraInfo;
            var focalLength = Math.Clamp(cameraInfo.FocalLenght, cameraInfo.FocalLengthWide, cameraInfo.FocalLengthTele);
            // A zero focal length would divide by zero in the frustum size below, so the overlays
            // are hidden instead.
            if (focalLength == 0)
            {
                triangleLineObj.SetActive(false);
                triangleMeshObj.SetActive(false);
                triangleObj.SetActive(false);
                return;
            }

            // The far rectangle is placed 10 units ahead; sensor 36 by 24 at focal 50 gives 7.2 by
            // 4.8, so corners at x ±3.6, y ±2.4, z 10.
            var distance = 10.0f;
            float fovWidth = cameraInfo.SensorSizeX / focalLength * distance;
            float fovHeight = cameraInfo.SensorSizeY / focalLength * distance;

            float width = fovWidth;
            float height = fovHeight;
            float offsetWidth = fovWidth * 0;
            float offsetHeight = fovHeight * 0;

            var pointX = -width * 0.5f + offsetWidth;
            var pointY = height * 0.5f + offsetHeight;

            // Corners go clockwise from top-left as seen from the camera, which the edge order and
            // the apex line indices below depend on.
            stum[0].x = pointX;
            stum[0].y = pointY;
            stum[0].z = distance;

            stum[1].x = pointX + width;
            stum[1].y = pointY;
            stum[1].z = distance;

            stum[2].x = pointX + width;
            stum[2].y = pointY - height;
            stum[2].z = distance;

            stum[3].x = pointX;
            stum[3].y = pointY - height;
            stum[3].z = distance;

            stum[4].x = 0;
            stum[4].y = 0;
            stum[4].z = 0;

            stums.Clear();
            stums.Add(stum[0]);
            stums.Add(stum[1]);
            stums.Add(stum[2]);
            stums.Add(stum[3]);

            // All index and vertex lists are rebuilt from scratch each time, because the scene
            // surfaces the rays hit may have moved.
            triangleVertices.Clear();
            triangleTriangles.Clear();
            triangleLineTriangles.Clear();
            triangleMeshVertices.Clear();
            triangleMeshTriangles.Clear();

            // Vertex 0 is the apex; the four edges then fill indices 1-121, 122-242, 243-363 and
            // 364-484, and each appends fan triangles to vertex 0.
            if (cameraAppearance.Line || cameraAppearance.Mesh != "-" || cameraAppearance.Triangle)
            {
                triangleVertices.Add(Vector3.zero);
                DrawProjection3DTriangle(_gameObject.transform, stum[0], stum[1], 0, triangleVertices, triangleTriangles);    //必須往外延伸，否則會在物體後方
                DrawProjection3DTriangle(_gameObject.transform, stum[1], stum[2], 0, triangleVertices, triangleTriangles);
                DrawProjection3DTriangle(_gameObject.transform, stum[2], stum[3], 0, triangleVertices, triangleTriangles);    //必須往外延伸，否則會在物體後方
                DrawProjection3DTriangle(_gameObject.transform, stum[3], stum[0], 0, triangleVertices, triangleTriangles);
            }
            if (cameraAppearance.Line || cameraAppearance.Mesh != "-")
            {
                // Joins each sample to the next across all four edges, tracing the outline of
                // where the frustum meets the scene.
                DrawAll3DLines(_gameObject.transform, triangleVertices, triangleLineTriangles);
            }
            if (cameraAppearance.Line)
            {
                // Four segments from the apex to indices 1, 121, 242 and 363, which are the ray
                // hits for corners 0, 1, 2 and 3.
                triangleLineTriangles.Add(0);
                triangleLineTriangles.Add(1);
                triangleLineTriangles.Add(0);
                triangleLineTriangles.Add(detectionCount + 1);
                triangleLineTriangles.Add(0);
                triangleLineTriangles.Add((detectionCount + 1) * 2);
                triangleLineTriangles.Add(0);
                triangleLineTriangles.Add((detectionCount + 1) * 3);
            }
            if (cameraAppearance.Mesh != "-")
            {
                // 2X2 draws one horizontal line between the side midpoints and one vertical line
                // between the top and bottom midpoints, 121 samples each; the two Draw3DLines
                // calls join 0-120 and 121-241.
                if (cameraAppearance.Mesh == "2X2")
                {
                    var p1 = stum[1] + (stum[2] - stum[1]) * 0.5f;
                    var p2 = stum[0] + (stum[3] - stum[0]) * 0.5f;
                    var p3 = stum[0] + (stum[1] - stum[0]) * 0.5f;
                    var p4 = stum[3] + (stum[2] - stum[3]) * 0.5f;
                    DrawProjection3DTriangle(_gameObject.transform, p1, p2, 0, triangleMeshVertices, null);
                    DrawProjection3DTriangle(_gameObject.transform, p3, p4, 0, triangleMeshVertices, null);
                    Draw3DLines(_gameObject.transform, triangleMeshVertices, triangleMeshTriangles, 0, triangleMeshVertices.Count / 2);
                    Draw3DLines(_gameObject.transform, triangleMeshVertices, triangleMeshTriangles, triangleMeshVertices.Count / 2, triangleMeshVertices.Count);
                }
                else if (cameraAppearance.Mesh == "10X10")
                {
                    // 10X10 draws 9 horizontal lines at tenths down the sides, then 11 vertical
                    // lines from the left edge to the right edge at tenths across. Each line takes
                    // the next block of 121 vertices, and Draw3DLines joins only inside that
                    // block.
                    for (int i = 1; i < 10; i++)
                    {
                        var p1 = stum[1] + (stum[2] - stum[1]) / 10 * i;
                        var p2 = stum[0] + (stum[3] - stum[0]) / 10 * i;
                        DrawProjection3DTriangle(_gameObject.transform, p1, p2, 0, triangleMeshVertices, null);
                        Draw3DLines(_gameObject.transform, triangleMeshVertices, triangleMeshTriangles, (detectionCount + 1) * (i - 1), (detectionCount + 1) * i);
                    }
                    for (int i = 10; i < 21; i++)
                    {
                        var p1 = stum[0] + (stum[1] - stum[0]) / 10 * (i - 10);
                        var p2 = stum[3] + (stum[2] - stum[3]) / 10 * (i - 10);
                        DrawProjection3DTriangle(_gameObject.transform, p1, p2, 0, triangleMeshVertices, null);
                        Draw3DLines(_gameObject.transform, triangleMeshVertices, triangleMeshTriangles, (detectionCount + 1) * (i - 1), (detectionCount + 1) * i);
                    }
                }
            }
            // The fill gets fresh vertices each rebuild. The index list is the same every time
            // because the vertex count is fixed at 485, so it is assigned only while the mesh has
            // none.
            triangleObj.SetActive(cameraAppearance.Triangle);
            if (cameraAppearance.Triangle)
            {
                triangleMesh.SetVertices(triangleVertices);
            }
            if (triangleMesh.triangles.Length == 0 && cameraAppearance.Triangle)
            {
                triangleMesh.triangles = triangleTriangles.ToArray();
            }

            // Outline and grid use line topology, and bounds are recalculated so culling uses the
            // new ray hit positions.
            triangleLineObj.SetActive(cameraAppearance.Line || cameraAppearance.Mesh != "-");
            if (cameraAppearance.Line || cameraAppearance.Mesh != "-")
            {
                triangleLineMesh.SetVertices(triangleVertices);
                triangleLineMesh.SetIndices(triangleLineTriangles, MeshTopology.Lines, 0);
                triangleLineMesh.RecalculateBounds();
            }
            triangleMeshObj.SetActive(cameraAppearance.Mesh != "-");
            if (cameraAppearance.Mesh != "-")
            {
                triangleMeshMesh.SetVertices(triangleMeshVertices);
                triangleMeshMesh.SetIndices(triangleMeshTriangles, MeshTopology.Lines, 0);
                triangleMeshMesh.RecalculateBounds();
            }

            // Angle labels are shown only for grid modes with ViewType Angle; one label is created
            // the first time each grid sample index is reached.
            if (cameraAppearance.Mesh != "-" && m_data.CameraAppearance.ViewType == "Angle")
            {
                GetMeshViewMsg(0);
                Ray ray = new Ray();
                Camera editorCamera = m_editor.GetWindow(RuntimeWindowType.Scene).Camera;
                for (int i = 0; i < meshViewMsgs.Count; i++)
                {
                    if (i >= viewMsgTexts.Count)
                    {
                        var angleRect = CameraEntityWidget.Instance.CreateViewInfo();
                        viewMsgTexts.Add(angleRect.GetComponentInChildren<TextMeshProUGUI>());
                        viewMsgRects.Add(angleRect);
                        angleRect.gameObject.SetActive(false);
                    }
                    var position = _gameObject.transform.TransformPoint(meshViewMsgs[i][0]);
                    var direction = _gameObject.transform.TransformDirection(meshViewMsgs[i][0]);
                    // A label is shown only if a ray from the scene camera hits exactly the grid
                    // point, so the point is not blocked, and the surface normal faces the scene
                    // camera. Vector3 == in Unity allows a tiny tolerance.
                    ray.origin = editorCamera.transform.position;
                    ray.direction = (position - editorCamera.transform.position).normalized;

                    if (Physics.Raycast(ray, out var hit, 1000f, 1 << LayerMask.NameToLayer("IIAScene")))
                    {
                        if (hit.point == position)
                        {
                            if (180.0f - Vector3.Angle(editorCamera.transform.forward, meshViewMsgs[i][1]) < 90.0f)
                            {
                                viewMsgRects[i].gameObject.SetActive(true);
                                if (m_data.CameraAppearance.ViewType == "Angle")
                                {
                                    // The text is the angle between the camera ray and the surface
                                    // normal: a ray hitting straight on gives 0.00°, and one 30°
                                    // off the normal gives 30.00°.
                                    var angle = 180.0f - Vector3.Angle(meshViewMsgs[i][1], meshViewMsgs[i][2]);
                                    viewMsgTexts[i].text = string.Format("{0}°", angle.ToString("f2"));
                                    viewMsgRects[i].sizeDelta = new Vector2(50, 20);
                                }
                                viewMsgRects[i].transform.position = RectTransformUtility.WorldToScreenPoint(editorCamera, position);
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// 取得網格視角提示
        /// </summary>
        /// <param name="minDistance"></param>
        private void GetMeshViewMsg(float minDistance)
        {
            if (m_data.CameraAppearance.Mesh == "-")
            {
                return;
            }
            meshViewMsgs.Clear();

            Plane plane = new Plane(_gameObject.transform.TransformDirection(Vector3.back), _gameObject.transform.TransformPoint(new Vector3(0, 0, minDistance)));
            float distanceToPoint = 0;
            var col = 0;
            Ray ray = new Ray();


            if (m_data.CameraAppearance.Mesh == "2X2")
            {
                col = 2;
            }
            else if (m_data.CameraAppearance.Mesh == "10X10")
            {
                col = 10;
            }

            // The step is the diagonal divided by the cell count, so x moves right from the left
            // edge and y moves down from the top edge, because stum[2].y is below stum[0].y.
            var detectionSec = (stum[2] - stum[0]) / col;
            for (int i = 0; i <= col; i++)
            {
                for (int j = 0; j <= col; j++)
                {
                    ray.direction = _gameObject.transform.TransformVector(new Vector3(stum[0].x + detectionSec.x * i, stum[0].y + detectionSec.y * j, stum[0].z));
                    ray.origin = _gameObject.transform.position;
                    // With a minDistance above zero the ray starts at the plane that far ahead;
                    // SurfaceTick passes 0, so rays start at the entity.
                    if (minDistance > 0 && plane.Raycast(ray, out distanceToPoint))
                    {
                        ray.origin = ray.GetPoint(distanceToPoint);
                    }
                    if (Physics.Raycast(ray, out var hit, 1000f, 1 << LayerMask.NameToLayer("IIAScene")))
                    {
                        meshViewMsgs.Add(new Vector3[] { _gameObject.transform.InverseTransformPoint(hit.point), hit.normal, ray.direction });
                    }
                    else
                    {
                        // A miss records the point 1000 units along the ray with Vector3.back as
                        // its normal, so the list keeps one entry per grid point.
                        meshViewMsgs.Add(new Vector3[] { _gameObject.transform.InverseTransformPoint(ray.GetPoint(1000f)), Vector3.back, ray.direction });
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Samples 121 evenly spaced points from p1 to p2 and casts a ray from the entity through
        /// each into the IIAScene layer. Each vertex is the local-space hit point, or the point
        /// 1000 units along the ray on a miss.
        /// </summary>
        private void DrawProjection3DTriangle(Transform transform, Vector3 p1, Vector3 p2, float minDistance, List<Vector3> vertices, List<int> triangles)
        {
            float detectionSec = 0f;
            float distanceToPoint = 0;
            int i = 0;
            // Taken before any points are added, so each fan triangle (0, attachIndex + i,
            // attachIndex + i + 1) joins the apex to consecutive samples.
            var attachIndex = vertices.Count - 1;
            var diff = p2 - p1;
            var outPoint = Vector3.zero;

            Plane plane = new Plane(transform.TransformDirection(Vector3.back), transform.TransformPoint(new Vector3(0, 0, minDistance)));
            Ray ray = new Ray();
            // i runs from 0 to 120, giving fractions 0 to exactly 1; after 120 / 120 = 1 the loop
            // ends, so both endpoints are included.
            while (detectionSec < 1f)
            {
                detectionSec = (float)i / detectionCount;
                detectionSec = (detectionSec > 1f) ? 1f : detectionSec;
                outPoint = p1 + (diff * detectionSec);
                // TransformVector turns the local direction into world space; the Ray keeps it
                // normalized, so GetPoint(1000) is 1000 units away.
                ray.direction = transform.TransformVector(outPoint);
                ray.origin = transform.position;
                if (minDistance > 0 && plane.Raycast(ray, out distanceToPoint))
                {
                    ray.origin = ray.GetPoint(distanceToPoint);
                }
                if (Physics.Raycast(ray, out var hit, 1000f, 1 << LayerMask.NameToLayer("IIAScene")))
                {
                    outPoint = transform.InverseTransformPoint(hit.point);
                }
                else
                {
                    outPoint = transform.InverseTransformPoint(ray.GetPoint(1000f));
                }
                vertices.Add(outPoint);

                // Callers pass null triangles for grid lines, which need vertices only.
                if (triangles != null)
                {
                    triangles.Add(0);
                    triangles.Add(attachIndex + i + 0);
                    triangles.Add(attachIndex + i + 1);
                }
                i += 1;

            }
        }

        /// <summary>
        /// Connects consecutive points from index 1 to the last, skipping the apex at 0; with 485
        /// points that makes 483 segments.
        /// </summary>
        private void DrawAll3DLines(Transform transform, List<Vector3> points, List<int> triangles)
        {
            for (int i = 1; i < points.Count - 1; i++)
            {
                triangles.Add(i);
                triangles.Add(i + 1);
            }
        }
        /// <summary>
        /// count is an end index, not a length: segments join startIndex through count - 1, so (0,
        /// 121) gives 120 segments over 121 points.
        /// </summary>
        private void Draw3DLines(Transform transform, List<Vector3> points, List<int> triangles,int startIndex,int count)
        {
            for (int i = startIndex; i < count - 1; i++)
            {
                triangles.Add(i);
                triangles.Add(i + 1);
            }
        }

        /// <summary>
        /// Draw 3D Line
        /// </summary>
        private void Draw3DLine(Transform transform, Vector3 p1, Vector3 p2, float minDistance, List<Vector3> vertices, List<int> triangles)
        {
            float angleStep = 50f; //角度補足畫格化變成線
            float detectionSec = 0f;
            float distanceToPoint = 0;
            int i = 0;
            var attachIndex = vertices.Count - 1;
            var diff = p2 - p1;
            var outPoint = Vector3.zero;

            Plane plane = new Plane(transform.TransformDirection(Vector3.back), transform.TransformPoint(new Vector3(0, 0, minDistance)));
            Ray ray = new Ray();
            ray.origin = transform.TransformPoint(Vector3.zero); //應該是圖形製作的原點，圖形的起始位置為圖形的0,0,0，視為引擎物件的起始位置（物件的視窗中心點）
            while (detectionSec < 1f)
            {
                detectionSec = i / angleStep;
                detectionSec = (detectionSec > 1f) ? 1f : detectionSec;
                outPoint = p1 + (diff * detectionSec);
                ray.direction = transform.TransformVector(outPoint);
                if (minDistance > 0 && plane.Raycast(ray, out distanceToPoint))
                {
                    ray.origin = ray.GetPoint(distanceToPoint);
                }
                if (Physics.Raycast(ray, out var hit, 1000f, 1 << LayerMask.NameToLayer("IIAScene")))
                {
                    outPoint = transform.InverseTransformPoint(hit.point);
                }
                else
                {
                    outPoint = transform.InverseTransformPoint(ray.GetPoint(1000f));
                }
                vertices.Add(outPoint);

                triangles.Add(0);
                triangles.Add(attachIndex + i + 0);
                triangles.Add(attachIndex + i + 1);
                i += 1;
            }
        }

        private void SurfaceTick2(float interval)
        {
            surfaceTickTime += Time.deltaTime;
            if (surfaceTickTime <= interval)
            {
                return;
            }
            surfaceTickTime = 0;
            if (editModeType != EditModeType.Simulation || data.Hide)
            {
                triangleMesh.Clear();
                if(light != null)
                {
                    light.enabled = false;
                }
                return;
            }

            var cameraAppearance = m_data.CameraAppearance;
            var cameraInfo = m_data.CameraInfo;

            if (!cameraAppearance.CapArea && !cameraAppearance.Line && cameraAppearance.Mesh == "-" && !cameraAppearance.Triangle)
            {
                return;
            }

            int rowCount = 0;
            int columnCount = 0;

            switch (cameraAppearance.Mesh)
            {
                case "-":
                    rowCount = 1;
                    columnCount = 1;
                    break;
                case "2X2":
                    rowCount = 2;
                    columnCount = 2;
                    break;
                case "10X10":
                    rowCount = 10;
                    columnCount = 10;
                    break;
                default:
                    rowCount = 1;
                    columnCount = 1;
                    break;
            }

            var sensorSize = new Vector2(cameraInfo.SensorSizeX, cameraInfo.SensorSizeY);
            var focalLength = Math.Clamp(cameraInfo.FocalLenght, cameraInfo.FocalLengthWide, cameraInfo.FocalLengthTele);
            if (focalLength == 0)
            {
                return;
            }

            //Get Mesh Info
            meshInfo = GetViewMeshInfo(cameraDisplay.transform, sensorSize, focalLength, rowCount, columnCount);

            var triangleColor = new Color32(
            (byte)Math.Clamp(cameraAppearance.Color.r * 0.5f, 0.0f, 255.0f),
            (byte)Math.Clamp(cameraAppearance.Color.g * 0.5f, 0.0f, 255.0f),
            (byte)Math.Clamp(cameraAppearance.Color.b * 0.5f, 0.0f, 255.0f),
            (byte)Math.Clamp(cameraAppearance.Color.a, 0, 255));
            triangleColor.a = 210;
            var isDrawMesh = cameraAppearance.Mesh != "-";
            var isDrawLine = cameraAppearance.Line;
            var isDrawTriangle = cameraAppearance.Triangle;
            var isDrawCapture = cameraAppearance.CapArea;
        }

        /// <summary>
        /// 更新多個視角提示 (以 Mesh 點為單位 不須更新)
        /// </summary>
        private void updateViewInfo()
        {
            if (editModeType != EditModeType.Simulation)
            {
                foreach (var item in angleGroup)
                {
                    item.Value.gameObject.SetActive(false);
                }
                return;
            }
            if (m_data.CameraAppearance.ViewType == "Angle" && m_data.CameraAppearance.Mesh != "-" && meshInfo.Item4 != null)
            {
                for (int i = 0; i < angleGroup.Count; i++)
                {
                    if (i > meshInfo.Item4.Count - 1)
                    {
                        angleGroup[i].gameObject.SetActive(false);
                    }
                }
                for (int i = 0; i < meshInfo.Item4.Count; i++)
                {
                    if (!angleGroup.ContainsKey(i))
                    {
                        var angleRect = CameraEntityWidget.Instance.CreateViewInfo();
                        angleGroup.Add(i, angleRect);
                    }
                    RaycastHit hit = meshInfo.Item4[i];
                    if (hit.collider != null)
                    {
                        var editorCamera = m_editor.GetWindow(RuntimeWindowType.Scene).Camera;
                        ray.origin = editorCamera.transform.position;
                        ray.direction = (hit.point - editorCamera.transform.position).normalized;
                        if (Physics.Raycast(ray, out this.hit, 1000f, 1 << LayerMask.NameToLayer("IIAScene")))
                        {
                            if (this.hit.point == hit.point)
                            {
                                if (180.0f - Vector3.Angle(editorCamera.transform.forward, hit.normal) < 90.0f)
                                {
                                    angleGroup[i].gameObject.SetActive(true);
                                    var angle = 180.0f - Vector3.Angle(hit.normal, meshInfo.Item5[i].direction);
                                    angleGroup[i].GetComponentInChildren<TextMeshProUGUI>().text = string.Format("{0}°", angle.ToString("f2"));
                                    angleGroup[i].transform.position = RectTransformUtility.WorldToScreenPoint(m_editor.GetWindow(RuntimeWindowType.Scene).Camera, hit.point);
                                    continue;
                                }
                            }
                            angleGroup[i].gameObject.SetActive(false);
                        }
                    }
                    else {
                        angleGroup[i].gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                foreach (var item in angleGroup)
                {
                    item.Value.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 取得視野網格
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="sensorSize"></param>
        /// <param name="focalLength"></param>
        /// <param name="meshRowCount"></param>
        /// <param name="meshColumnCount"></param>
        ///  <returns>(mesh, indices, triangles, points, rays,viewAngle, maxRange)</returns>
        private (List<Vector3>, List<int>, List<int>, List<RaycastHit>, List<Ray>, double, float) GetViewMeshInfo(Transform origin, Vector2 sensorSize, float focalLength, int meshRowCount = 1, int meshColumnCount = 1)
        {
            float maxRange = GetMaxDistance(origin, sensorSize, focalLength); //需顯示畫面的最遠距離
            float dw = sensorSize.x / focalLength * maxRange; //取得畫面於最遠距離的寬度及高度
            float dh = sensorSize.y / focalLength * maxRange;
            var viewAngle = Mathf.Atan(Mathf.Sqrt(Mathf.Pow(dw / 2, 2) + Mathf.Pow(dh / 2, 2)) / maxRange) * 57.29577951308232; //焦距設定影像可視範圍
            (List<Vector3>, List<int>, List<int>, List<RaycastHit>, List<Ray>) tuple = Appearance.GetViewMeshInfo(origin, dw, dh, maxRange, 0, 0, meshRowCount, meshColumnCount, 0);
            return (tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4, tuple.Item5, viewAngle, maxRange);
        }

        /// <summary>
        /// 取得3D物件設定之焦距下最大可偵測距離
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="sensorSize"></param>
        /// <param name="focalLength"></param>
        /// <returns></returns>
        private float GetMaxDistance(Transform origin, Vector2 sensorSize, float focalLength)
        {
            var hits = new List<Vector3>();
            var maxRange = 1f;
            for (float i = -(sensorSize.x / 2); i <= sensorSize.x / 2; i += sensorSize.x / 4)
            {
                for (float j = -(sensorSize.y / 2); j <= sensorSize.y / 2; j += sensorSize.y / 4)
                {
                    ray.origin = origin.position;
                    Vector3 temp;
                    temp.x = i;
                    temp.y = j;
                    temp.z = focalLength;
                    ray.direction = origin.TransformVector(temp);
                    if (Physics.Raycast(ray, out hit, 1000f, 1 << LayerMask.NameToLayer("IIAScene")))
                    {
                        temp = origin.InverseTransformPoint(hit.point);
                        Vector3 normalVector = origin.forward;
                        Vector3 otherVector = Vector3.zero;
                        Vector3 resultOutput = temp - otherVector;

                        float angle = Mathf.Abs(Vector3.Dot(normalVector, resultOutput));

                        maxRange = Mathf.Max(maxRange, angle);
                    }
                }
            }
            if (maxRange == 1)
            {
                return 1;
            }
            else
            {
                return maxRange + 10;
            }
        }

        //--------------截圖----------------
        /// <summary>
        /// 底圖
        /// </summary>
        /// <param name="sensorSize"></param>
        private void CaptureArea(Vector2 sensorSize, Color color)
        {
            var cameraInfo = m_data.CameraInfo;
            var focalLength = Math.Clamp(cameraInfo.FocalLenght, cameraInfo.FocalLengthWide, cameraInfo.FocalLengthTele);
            if (focalLength == 0)
            {
                return;
            }
            //攝影機視野
            float innerWidth = sensorSize.x / focalLength * 10;
            float innerHeight = sensorSize.y / focalLength * 10;
            double innerAngle = Mathf.Atan(Mathf.Sqrt(Mathf.Pow(innerWidth / 2, 2) + Mathf.Pow(innerHeight / 2, 2)) / 10) * 57.29577951308232;

            // The light color is the model color dimmed to 80%.
            color.r *= 0.8f;
            color.g *= 0.8f;
            color.b *= 0.8f;
            color.a = 255;
            // The light is created once, at the display camera's position and rotation, so
            // CreateOrRefreshCameraDisplay must run before this.
            if (light == null)
            {
                GameObject obj = new GameObject("Capture");
                obj.transform.SetParent(gameObject.transform);
                obj.transform.SetPositionAndRotation(cameraDisplay.transform.position, cameraDisplay.transform.rotation);
                light = obj.AddComponent<Light>();
                light.type = UnityEngine.LightType.Spot;
                light.shadows = LightShadows.Soft;
            }
            // The cookie shapes the spot into the sensor's aspect, and the light only affects the
            // IIAScene layer.
            light.cookie = GetTexture(sensorSize.x / sensorSize.y, (float)innerAngle * 2);
            light.range = 100;
            light.intensity = 25;
            light.color = color;
            light.cullingMask = 1 << LayerMask.NameToLayer("IIAScene");
            light.innerSpotAngle = light.spotAngle = (float)innerAngle * 2;

            // Shown only in Simulation mode, when not hidden, and when the capture area is turned
            // on; SurfaceTick applies the same rule on each rebuild.
            if (editModeType != EditModeType.Simulation || data.Hide || !m_data.CameraAppearance.CapArea)
            {
                light.enabled = false;
            }
            else
            {
                light.enabled = true;
            }

        }

        /// <summary>
        /// 取得半角
        /// </summary>
        /// <returns></returns>
        private Texture2D GetTexture(float ratio, float lightRange)
        {
            if (captureRatio != -1 && captureRatio == ratio)
            {
                return capture;
            }
            var p = 128;
            // col = 128 * sin(atan(1 / ratio)) makes the rectangle's corners touch the 64-pixel
            // circle. For ratio 1.5, col is 71, width 106, start x 11, start y 28.
            var maxRad = Mathf.Atan(1 / ratio);
            var col = (int)((p / 2) * Mathf.Sin(maxRad) * 2);
            if (capture != null)
            {
                GameObject.Destroy(capture);
            }

            capture = new Texture2D(p, p, TextureFormat.ARGB32, false);
            for (int x = 0; x < p; x++)
            {
                for (int y = 0; y < p; y++)
                {
                    capture.SetPixel(x, y, Color.clear);
                }
            }

            int width = (int)(ratio * col);
            int height = col;
            int startX = (p - width) / 2;
            int startY = (p - height) / 2;
            for (int x = startX; x < startX + width; x++)
            {
                for (int y = startY; y < startY + height; y++)
                {
                    // dx and dy are offsets from the center in units of half the texture, so the
                    // distance runs from 0 at the center to about 1 at the rectangle corners.
                    float dx = (float)(x - p / 2) / (p / 2);
                    float dy = (float)(y - p / 2) / (p / 2);
                    float distance = Mathf.Clamp01(Mathf.Sqrt(dx * dx + dy * dy));

                    float cosHalfAngle = Mathf.Cos(lightRange / 2 * Mathf.Deg2Rad);
                    // Brightness is 1 - (1 - cos(half angle)) at the center and rises to 1 at
                    // distance 1; for a 46.8° range the center value is about 0.082.
                    float brightness = 1.0f - (1.0f - distance) * (1.0f - cosHalfAngle);
                    Color color = new Color(brightness, brightness, brightness, 1);

                    capture.SetPixel(x, y, color);
                }
            }
            capture.Apply();
            // The ratio is recorded only after Apply, so the cache reflects a finished texture.
            captureRatio = ratio;
            return capture;
        }

        /// <summary>
        /// 設定物件顏色
        /// </summary>
        private void SetModelColor()
        {
            if (model != null)
            {
                Color col = Color.black;
                if (editModeType == EditModeType.Simulation)
                {
                    col = new Color(
                        Mathf.Clamp01(m_data.CameraAppearance.Color.r / 255f),
                        Mathf.Clamp01(m_data.CameraAppearance.Color.g / 255f),
                        Mathf.Clamp01(m_data.CameraAppearance.Color.b / 255f),
                        Mathf.Clamp01(m_data.CameraAppearance.Color.a / 255f)
                    );
                }
                // Only the children named Body and Lens are recolored, and each is skipped if
                // missing.
                var body = model.transform.Find("Body");
                var lens = model.transform.Find("Lens");
                if (body != null)
                {
                    body.GetComponent<MeshRenderer>().material.color = col;
                }
                if (lens != null)
                {
                    lens.GetComponent<MeshRenderer>().material.color = col;
                }

                var sensorSize = new Vector2(m_data.CameraInfo.SensorSizeX, m_data.CameraInfo.SensorSizeY);
                //----------截圖範圍----------

                CaptureArea(sensorSize, col);

                // Sets the outline color, which the grid shares because it uses the same material.
                triangleLineMaterial.color = col;

                // The fill is half the model color with a fixed alpha of 0.82, for example (0.39,
                // 0.2, 0, 0.82) for the color above.
                col *= 0.5f;
                col.a = 0.82f;
                triangleMaterial.color = col;
            }
        }

        /// <summary>
        /// A mode change recolors the model and light and reapplies exposure; overlay visibility
        /// follows on the next SurfaceTick rebuild.
        /// </summary>
        public override void EditModeChange(EditModeType editMode)
        {
            base.EditModeChange(editMode);
            if (model != null)
            {
                SetModelColor();
                CreateOrRefreshImage();
            }
        }

        /// <summary>
        /// Selecting this camera writes its exposure settings back into the shared scene volume.
        /// </summary>
        public override void OnSelection()
        {
            base.OnSelection();
            CreateOrRefreshImage();
        }

        /// <summary>
        /// Euclid's algorithm: (2048, 2048) calls itself with (2048, 0) and returns 2048.
        /// </summary>
        private static int CalcGCD(int x, int y)
        {
            if (y == 0)
            {
                return x;
            }
            else
            {
                return CalcGCD(y, x % y);
            } 
        }
    }
}
