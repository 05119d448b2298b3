/*
 * Drives a projector in a 3D scene from a ProjectorObject. It uses a spot light whose cookie is a
 * square render texture, which a shader bakes from either a streamed image or a solid colour. It
 * also keeps raycast overlays that show the throw volume, the outline, grids, the lens-shift limit
 * and per-point measurement labels. CreateObj builds, in order, the material, the cookie, the
 * sender texture, the light and four overlay meshes, then applies lens data through SetLensType,
 * which computes the throw ratio and cone, bakes the cookie and loads the model file. Tick
 * rebuilds the overlays every 0.1 s through a rectangular path at depth 10 or a fisheye path built
 * from DrawCalculation directions. Both paths test the frame against the lens-shift polygon and
 * report changes to the UI. In EDIT mode a coroutine uploads streamed frames and re-bakes the
 * cookie, and warp-grid methods map a stored or identity grid onto scene surfaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Battlehub.RTCommon;
using Battlehub.Utils;
using LorviZa.Model;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using LorviZa.Service;

namespace LorviZa.View3D
{
    /// <summary>
    /// Entity whose data must be a ProjectorObject. The inherited members used throughout
    /// (_gameObject, _model, editModeType, runState, data, objId, m_editor, Refresh) are declared
    /// in the base entity, not in this class.
    /// </summary>
    public class ProjectorEntity : TransformEntity
    {
        /// <summary>
        /// Material for the Projector/Projector0 shader. Every Blit into the cookie runs through
        /// it, so its _ProParms, _ProParmsFls, _ProMethod and _ImageDirection values must be set
        /// before a Blit for them to take effect.
        /// </summary>
        private Material shader = null;
        /// <summary>
        /// Streamed frame of imageWidth × imageHeight. Its native pointer is handed to the texture
        /// sender, and it is the Blit source in every mode except PREVIEW.
        /// </summary>
        private Texture2D projectorImage = null;
        /// <summary>
        /// Square render texture assigned as the light's cookie. It shows only what the last Blit
        /// wrote, so a parameter change stays invisible until the next Blit.
        /// </summary>
        private RenderTexture cookie = null;
        /// <summary>
        /// 64 × 64 texture filled with the model colour and used as the Blit source in PREVIEW. It
        /// is created lazily by GetProjectorAreaTextureByColor.
        /// </summary>
        private Texture2D projectorAreaTexture = null;

        /// <summary>
        /// The cookie is square (1920 × 1920) while the streamed image is 16:9 (1920 × 1080).
        /// _ProParms tells the shader where the frame sits inside that square.
        /// </summary>
        private int cookieWidth = 1920;
        private int cookieHeight = 1920;
        private int imageWidth = 1920;
        private int imageHeight = 1080;
        /// <summary>
        /// Read once when the instance is constructed. It picks BGRA32 on Direct3D 11 and RGBA32
        /// otherwise for both textures this class creates.
        /// </summary>
        private GraphicsDeviceType deviceType = SystemInfo.graphicsDeviceType;

        /// <summary>
        /// Spot light that does the projecting. It is null until CreateProjector runs and again
        /// after Destroy, which is why the public setters test it before using it.
        /// </summary>
        public Light projector;
        /// <summary>
        /// Full cone angle in degrees, written to both spotAngle and innerSpotAngle of the light by
        /// the CalculateProjectiveRatio methods.
        /// </summary>
        private float spotAngle = 30f;
        /// <summary>
        /// Throw ratio, meaning distance over native image width. Zoom lenses derive it from the
        /// zoom value through GetCaluclateProjectiveRatio. Example: ratio 2 at depth 10 gives a
        /// native image 5 units wide. On the fisheye path it is read only by the zero, NaN and &gt;
        /// 0 guards.
        /// </summary>
        private float projectiveRatio = 1f;
        /// <summary>
        /// Target image aspect (aspect.x / aspect.y). defaultAspect below is the native panel
        /// aspect. Comparing the two decides whether the frame keeps the native width or the native
        /// height.
        /// </summary>
        private float aspectRatio = 1f;
        private float defaultAspect = 1f;
        /// <summary>
        /// Standard-lens shader vector: x is the aspect, y the cookie-to-frame width scale, and z
        /// and w the horizontal and vertical offsets.
        /// </summary>
        private Vector4 proParms;
        /// <summary>
        /// Fisheye shader vector: x is focal length over panel height, y the cone width at unit
        /// depth, and w the path flag (1 fisheye, 0 standard).
        /// </summary>
        private Vector4 proParmsFls;
        /// <summary>
        /// Lens shift as a fraction of the native image: LensShiftH / 100 horizontally, and
        /// LensShiftV / 100 plus LensShiftOffsetV vertically. Both are written by SetLensType and
        /// by the SetLensShift methods.
        /// </summary>
        private float translationX;
        private float translationY;
        /// <summary>
        /// Zero means no texture sender exists.
        /// </summary>
        private nint sender = IntPtr.Zero;
        /// <summary>
        /// Handle of the image-update coroutine. It is kept so that Destroy can stop it before the
        /// textures go away.
        /// </summary>
        private NewCoroutine renderTask = null;
        /// <summary>
        /// Model loaded from file by LoadProjectorModel. Once it exists, the light is parented
        /// under it.
        /// </summary>
        private GameObject projectorModel = null;

        /// <summary>
        /// Static, so it applies to every projector.
        /// </summary>
        public static bool IsServiceUseTransmittance = false;
        /// <summary>
        /// Global factor in SetIlluminance. With the default 100, an illuminance of 100 and
        /// transmittance 1, the intensity comes out as Brightness1 / 500.
        /// </summary>
        public static float SettingProBrightness = 100f;

        /// <summary>
        /// Seconds between overlay rebuilds. surfaceTickTime accumulates frame time towards this
        /// value and is reset after a rebuild passes the interval check.
        /// </summary>
        private float surfaceInterval = 0.1f;
        private float surfaceTickTime = 0f;
        /// <summary>
        /// Four overlay objects, each with its own mesh: triangleObj is the filled throw fan,
        /// triangleLineObj the outline with corner rays, triangleMeshObj the grid and
        /// triangleLensShiftObj the lens-shift limit. All sit under the light on IIASurfaceLayer.
        /// </summary>
        private GameObject triangleObj = null;
        private GameObject triangleLineObj = null;
        private GameObject triangleMeshObj = null;
        private GameObject triangleLensShiftObj = null;
        private Mesh triangleMesh = null;
        private Mesh triangleLineMesh = null;
        private Mesh triangleMeshMesh = null;
        private Mesh triangleLensShiftMesh = null;
        /// <summary>
        /// triangleMeshObj's renderer also uses triangleLineMaterial, so any colour written to that
        /// material changes both the outline and the grid.
        /// </summary>
        private Material lensShiftMaterial = null;
        private Material triangleLineMaterial = null;
        private Material triangleMaterial = null;
        /// <summary>
        /// Working lists that are refilled on every rebuild and uploaded with SetVertices and
        /// SetIndices. triangleVertices always begins with the lens apex at index 0, and every fan
        /// and line index offset counts from it.
        /// </summary>
        private List<Vector3> triangleVertices = new List<Vector3>();
        private List<int> triangleTriangles = new List<int>();
        private List<int> triangleLineTriangles = new List<int>();
        private List<Vector3> triangleMeshVertices = new List<Vector3>();
        private List<int> triangleMeshTriangles = new List<int>();
        private List<Vector3> triangleLensShiftVertices = new List<Vector3>();
        private List<int> triangleLensShiftTriangles = new List<int>();
        /// <summary>
        /// Four frame corners plus the lens origin, shared by SurfaceTick, GetMeshViewMsg and
        /// CalcLensShiftState.
        /// </summary>
        private Vector3[] stum = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
        /// <summary>
        /// Frame corners as 2D points for the containment test. Adding a Vector3 to this Vector2
        /// list keeps only x and y, so the test happens in the plane of the frame.
        /// </summary>
        private List<Vector2> stums = new List<Vector2>(4);
        /// <summary>
        /// Intervals per straight edge in the straight-edge DrawProjection3DTriangle. Each call
        /// emits detectionCount + 1 vertices, 101 with this value.
        /// </summary>
        private int detectionCount = 100;
        /// <summary>
        /// Lens-shift polygon vertices in the same plane as stums. IsPolygonInsidePolygon tests the
        /// frame corners against this polygon.
        /// </summary>
        private List<Vector2> lensShifts = new List<Vector2>();
        /// <summary>
        /// One entry per grid label: {projector-local landing point, surface normal, ray
        /// direction}. GetMeshViewMsg or GetMeshViewMsgFisheye rebuilds it each time labels are
        /// shown.
        /// </summary>
        private List<Vector3[]> meshViewMsgs = new List<Vector3[]>();
        /// <summary>
        /// Label widgets, indexed in parallel with viewMsgRects and meshViewMsgs. They are created
        /// on demand and only grow while the entity lives.
        /// </summary>
        private List<TextMeshProUGUI> viewMsgTexts = new List<TextMeshProUGUI>();
        private List<RectTransform> viewMsgRects = new List<RectTransform>();


        /// <summary>
        /// Each buffer holds exactly one fisheye edge or grid line, so its length must stay equal
        /// to fisheyeDetectionCount.
        /// </summary>
        private Vector3[] sourceVertices1 = new Vector3[100];
        /// <summary>
        /// Buffers 1 and 3 vary h at v = 0 and v = 99, buffers 2 and 4 vary v at h = 99 and h = 0,
        /// and 5 and 6 are scratch lines for the two fisheye grid families.
        /// </summary>
        private Vector3[] sourceVertices2 = new Vector3[100];
        private Vector3[] sourceVertices3 = new Vector3[100];
        private Vector3[] sourceVertices4 = new Vector3[100];
        private Vector3[] sourceVertices5 = new Vector3[100];
        private Vector3[] sourceVertices6 = new Vector3[100];
        /// <summary>
        /// Samples per fisheye edge or grid line and the grid resolution given to CalcData. Because
        /// of it, DrawCalculation coordinates run from 0 to 99 on every fisheye caller.
        /// </summary>
        private const int fisheyeDetectionCount = 100;
        /// <summary>
        /// Fisheye panel dimensions, with the width already scaled to the target aspect by
        /// SetLensType.
        /// </summary>
        PanelSize panelSizeFisheye = new PanelSize();
        /// <summary>
        /// Three fisheye parameter sets. calcDataFisheye carries the current shift and the
        /// aspect-scaled panel. calcDataFisheyeDefault has no shift.
        /// calcDataFisheyeDefaultShiftAndAspect has neither shift nor aspect scaling.
        /// </summary>
        CalcData calcDataFisheye = new CalcData();
        CalcData calcDataFisheyeDefault = new CalcData();
        CalcData calcDataFisheyeDefaultShiftAndAspect = new CalcData();
        /// <summary>
        /// Steepness of the exponential sample spacing used in SurfaceTickFisheye. The exponent
        /// uses −k, which is 10.
        /// </summary>
        const float k = -10f;
        /// <summary>
        /// With k = −10 this is 1 − e⁵ ≈ −147.4. It normalises the half-curve so that n = 0.5 maps
        /// exactly to 0.5.
        /// </summary>
        private float denominator = 1f - Mathf.Exp(-k / 2);

        /// <summary>
        /// Valid only when the constructor received a ProjectorObject. Otherwise the constructor
        /// only logs, and every use of m_data would throw.
        /// </summary>
        private ProjectorObject m_data => (ProjectorObject)data;

        /// <summary>
        /// Copy of the lens's LensShiftVp with LensShiftOffsetV added to each y. This is the
        /// lens-shift polygon in fractions of the native image.
        /// </summary>
        private LensShiftVp[] localLensShiftVps = null;
        /// <summary>
        /// Last lens family seen by SetLensType; a change clears all overlay meshes. It starts
        /// false, so the first fisheye lens triggers a clear.
        /// </summary>
        private bool isLensFisheye = false;
        /// <summary>
        /// Grid density last uploaded to triangleMeshMesh. When the appearance asks for a different
        /// density, the mesh is cleared before new vertices arrive.
        /// </summary>
        private int isLensMeshCount = 0;
        /// <summary>
        /// Both start true, so the first containment test notifies the UI only if the frame is
        /// already outside the limits.
        /// </summary>
        private bool prevValidLensShiftState = true;
        private bool validLensShiftState = true;

        private (List<Vector3>, List<int>, List<int>, List<RaycastHit>, List<Ray>, List<Vector3>, bool, (double, float)) meshInfo;
        /// <summary>
        /// Scratch ray and hit shared by the warp and frustum queries. SurfaceTick declares its own
        /// locals instead.
        /// </summary>
        private Ray ray;
        private RaycastHit hit;

        /// <summary>
        /// Current target aspect. It changes only through CreateObj and SetLensType.
        /// </summary>
        public float AspectRatio
        {
            get => aspectRatio;
        }

        /// <summary>
        /// Native handle of the texture sender, or IntPtr.Zero when none exists.
        /// </summary>
        public nint Sender => sender;

        /// <summary>
        /// A new dictionary is built on each access. Only None, Move and Rotate are mapped, so
        /// other runtime tools offer no handle for this entity.
        /// </summary>
        protected override Dictionary<RuntimeTool, EntityHandleTool> usefulToolList => new Dictionary<RuntimeTool, EntityHandleTool>()
        {
            {RuntimeTool.None,EntityHandleTool.None },
            {RuntimeTool.Move,EntityHandleTool.GeneralMove },
            {RuntimeTool.Rotate,EntityHandleTool.GeneraRotate },
        };

        /// <summary>
        /// base(data) runs before the type check, so a wrong data type still reaches the base
        /// entity. Only a log line marks it, and later m_data accesses throw.
        /// </summary>
        public ProjectorEntity(BaseObject data) : base(data)
        {
            if (!(data is ProjectorObject))
            {
                Debug.LogError("data type is not type of ProjectorObject");
                return;
            }
        }

        public override void Init()
        {
            // The base initialisation runs first. _model must already exist here, because the name
            // label is searched for inside it.
            base.Init();

            // The coroutine is started once here and stopped only in Destroy.
            renderTask = Tools.Instance.StartCoroutine(this, RenderTextureTask());

            // The label takes the object name in green and is then hidden; nothing in this class
            // shows it again.
            var tmp = _model.GetComponentInChildren<TextMeshPro>();
            tmp.text = data.ObjName;
            tmp.color = Color.green;
            tmp.gameObject.SetActive(false);
        }

        public override void Tick()
        {
            base.Tick();
            // Zoom lenses take the rectangular frame path, and every other lens type takes the
            // fisheye path.
            if (m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.ZoomLens)
            {
                SurfaceTick(surfaceInterval);
            }
            else
            {
                SurfaceTickFisheye(surfaceInterval);
            }
        }
        /// <summary>
        /// 削除時
        /// </summary>
        public override void Destroy()
        {
            // The coroutine is stopped first so it cannot blit into the cookie after release.
            if (Tools.Instance != null && renderTask != null)
                Tools.Instance.StopCoroutine(this, renderTask);

            // The sender is deleted before projectorImage is destroyed below, because it refers to
            // that texture's native pointer.
            if (sender != IntPtr.Zero)
                UnityCommunicationNativeManager.Instance.DeleteTextureSender(sender);

            sender = IntPtr.Zero;

            // Release frees the GPU memory at once instead of waiting for collection. The field is
            // set to null further down.
            if (cookie != null)
            {
                cookie.Release();
            }

            // Textures created with new Texture2D are engine objects and are not freed when the
            // reference is dropped, so both are destroyed explicitly.
            if (projectorImage)
            {
                GameObject.Destroy(projectorImage);
            }

            if (projectorAreaTexture)
            {
                GameObject.Destroy(projectorAreaTexture);
            }

            // Fields are nulled after release, so later calls that test them, such as
            // SetIlluminance with its projector check, skip their work.
            projectorImage = null;
            projectorAreaTexture = null;
            cookie = null;
            shader = null;
            projector = null;

            // Meshes made with new Mesh() are not destroyed together with their GameObject, so
            // each overlay mesh is destroyed alongside its object.
            if (triangleObj != null)
            {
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

            if (triangleLensShiftObj != null)
            {
                GameObject.Destroy(triangleLensShiftObj);
                GameObject.Destroy(triangleLensShiftMesh);
                triangleLensShiftObj = null;
                triangleLensShiftMesh = null;
            }

            // Each label GameObject is hidden and destroyed. Both parallel lists are emptied
            // together so their indices stay aligned.
            if (viewMsgTexts != null && viewMsgTexts.Count > 0)
            {
                foreach (var item in viewMsgRects)
                {
                    if (item != null)
                    {
                        item.gameObject.SetActive(false);
                        GameObject.Destroy(item.gameObject);
                    }
                }
                viewMsgRects.Clear();
                viewMsgTexts.Clear();
            }

            // The working lists are dropped here, so SurfaceTick and SurfaceTickFisheye must not
            // run on this instance afterwards.
            triangleVertices = null;
            triangleTriangles = null;
            triangleLineTriangles = null;
            triangleMeshVertices = null;
            triangleMeshTriangles = null;
            triangleLensShiftVertices = null;
            triangleLensShiftTriangles = null;
            stums = null;
            lensShifts = null;
            meshViewMsgs = null;

            // The base teardown runs last, after everything this class created has been released.
            base.Destroy();
        }

        public override void CreateObj(Action<object> callback)
        {
            // base.CreateObj is expected to create _gameObject. If it did not, all setup below is
            // skipped and the callback is never called.
            base.CreateObj(callback);

            if (_gameObject != null)
            {
                // The ProjectorAsset prefab from Resources becomes the child named model at local
                // zero. _model is its handle, and the light is parented there until a file model
                // is loaded.
                var prefab = (GameObject)Resources.Load("ProjectorAsset");
                _model = GameObject.Instantiate(prefab);
                _model.transform.SetParent(_gameObject.transform);
                _model.transform.localPosition = Vector3.zero;
                _model.transform.localRotation = Quaternion.identity;
                _model.name = "model";

                if (Parent != null)
                {
                    _gameObject.transform.SetParent(Parent.gameObject.transform);
                }
                // Both aspects are set from the lens data before anything else uses them.
                // SetLensType below recomputes them from the same object.
                var projectorAndLensType = m_data.ProjectorAndLensTypeObject;
                defaultAspect = (float)projectorAndLensType.defaultAspect.x / projectorAndLensType.defaultAspect.y;
                aspectRatio = (float)projectorAndLensType.aspect.x / projectorAndLensType.aspect.y;

                //画像演算シェーダー作成
                CreateMaterial();
                //リアルタイム投影用レンダーテクスチャ作成
                CreateCookie();
                //投影画像データ受け皿作成
                CreateProjectorImageSender();
                //プロジェクター作成
                CreateProjector();

                //3D画像情報
                CreateTriangles();
                // The overlay builders parent their objects to projector.transform, so they must
                // follow CreateProjector. CreateProjector needs the cookie, and
                // CreateTriangleMeshs reuses the material made by CreateTriangleLines.
                CreateTriangleLines();
                CreateTriangleMeshs();
                CreateTriangleLensShifts();

                //投影方式設定
                SetProjectionMethod(m_data.AdjustInfo.ProjectionMethod);
                // SetProjectionMethod and SetImageDirection each write one shader parameter and
                // bake the cookie once. Both need the shader, projectorImage and the cookie
                // created above.
                SetImageDirection((int)m_data.ProjectorInfo.ImageDirection);
                //投影画像設定
                SetProjectorImage(null);

                // Provisional intensity. In EDIT mode, SurfaceTick later replaces it through
                // SetIlluminance on every rebuild while the light is enabled.
                projector.intensity = (float)m_data.AppearanceObject.illuminance * 20f;
                // The stored zoom is used as the ratio only briefly. SetLensType just below
                // recomputes projectiveRatio from the lens data and overwrites LensZoom with the
                // lens default.
                projectiveRatio = (float)m_data.AdjustInfo.LensZoom;

                // With the light now present, SetLensType also computes the cone, bakes the cookie
                // and loads the model file for the lens.
                SetLensType(m_data.ProjectorAndLensTypeObject);

                if (callback != null)
                {
                    // The callback receives the root GameObject only after all setup above has
                    // run.
                    callback(_gameObject);
                }
            }
        }

        //外部データ変更時の更新処理
        protected override void RefreshObject(BaseObject data = null)
        {
            // After the base refresh, the lens data are reapplied, which reloads the model, and
            // then brightness and colours are re-applied.
            base.RefreshObject(data);
            SetLensType(m_data.ProjectorAndLensTypeObject);
            RefreshAppearance();
        }

        /// <summary>
        /// 投影画像更新
        /// </summary>
        public void UpdateProjectorImage()
        {
            // Re-bakes the cookie from the current image with whatever shader parameters are
            // current. RenderTextureTask calls this after each plugin upload.
            Graphics.Blit(projectorImage, cookie, shader);
        }
        /// <summary>
        /// マテリアル作成
        /// </summary>
        private void CreateMaterial()
        {
            // Every Blit in this class uses this material. Shader.Find finds only shaders that are
            // included in the build.
            shader = new Material(Shader.Find("Projector/Projector0"));
        }
        /// <summary>
        /// 投影範囲用オブジェクト作成
        /// </summary>
        private void CreateTriangleLines()
        {
            // Line material for the outline. The depth test is set to Less and depth writing is
            // turned off.
            triangleLineMaterial = new Material(Shader.Find("Unlit/LineBillboard2"));
            triangleLineMaterial.SetFloat("_Scale", 1f);
            triangleLineMaterial.SetInt("_HandleZTest", (int)UnityEngine.Rendering.CompareFunction.Less);
            triangleLineMaterial.SetFloat("_ZWrite", 0);
            triangleLineObj = new GameObject("Surface_Triangle");
            triangleLineMesh = new Mesh();
            // IIASurfaceLayer is outside the light's IIAScene culling mask and outside the
            // IIAScene raycast mask, so overlays are never lit by the projection and never hit by
            // their own rays.
            triangleLineObj.layer = LayerMask.NameToLayer("IIASurfaceLayer");
            triangleLineObj.transform.SetParent(projector.transform);
            triangleLineObj.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            MeshFilter meshFilter = triangleLineObj.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = triangleLineObj.AddComponent<MeshRenderer>();
            meshRenderer.receiveShadows = false;
            meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
            meshRenderer.material = triangleLineMaterial;
            meshFilter.sharedMesh = triangleLineMesh;
            // Initial colour only. AppearanceProjectorModelColor later replaces it with the model
            // colour.
            triangleLineMaterial.color = new Color(0, 1, 0.5723f);
        }

        /// <summary>
        /// 反射状態用オブジェクト作成
        /// </summary>
        private void CreateTriangleMeshs()
        {
            // All overlays share the name Surface_Triangle. They are told apart only by the fields
            // that hold them.
            triangleMeshObj = new GameObject("Surface_Triangle");
            triangleMeshMesh = new Mesh();
            triangleMeshObj.layer = LayerMask.NameToLayer("IIASurfaceLayer");
            triangleMeshObj.transform.SetParent(projector.transform);
            triangleMeshObj.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            MeshFilter meshFilter = triangleMeshObj.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = triangleMeshObj.AddComponent<MeshRenderer>();
            meshRenderer.receiveShadows = false;
            meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
            // The grid reuses triangleLineMaterial instead of owning a material, so this builder
            // must run after CreateTriangleLines.
            meshRenderer.material = triangleLineMaterial;
            meshFilter.sharedMesh = triangleMeshMesh;
            triangleLineMaterial.color = new Color(0, 1, 0.5723f);
        }

        /// <summary>
        /// 投影図オブジェクト作成
        /// </summary>
        private void CreateTriangles()
        {
            // Fan material: depth writing off and _Cull 0, which renders the fan from both sides.
            triangleMaterial = new Material(Shader.Find("Battlehub/RTHandles/Models/AxisShader"));
            triangleObj = new GameObject("Surface_Triangle");
            triangleMesh = new Mesh();
            triangleObj.layer = LayerMask.NameToLayer("IIASurfaceLayer");
            triangleObj.transform.SetParent(projector.transform);
            triangleObj.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            MeshFilter meshFilter = triangleObj.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = triangleObj.AddComponent<MeshRenderer>();
            meshRenderer.receiveShadows = false;
            meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
            meshRenderer.material = triangleMaterial;
            meshFilter.sharedMesh = triangleMesh;
            triangleMaterial.SetFloat("_ZWrite", 0);
            triangleMaterial.SetInt("_Cull", 0);
            triangleMaterial.color = new Color(0, 1, 0.5723f);
        }

        /// <summary>
        /// The lens-shift outline gets its own line material, so SurfaceTick can colour only this
        /// outline green or red.
        /// </summary>
        private void CreateTriangleLensShifts()
        {
            lensShiftMaterial = new Material(Shader.Find("Unlit/LineBillboard2"));
            lensShiftMaterial.SetFloat("_Scale", 1f);
            lensShiftMaterial.SetInt("_HandleZTest", (int)UnityEngine.Rendering.CompareFunction.Less);
            lensShiftMaterial.SetFloat("_ZWrite", 0);
            triangleLensShiftObj = new GameObject("Surface_Triangle");
            triangleLensShiftMesh = new Mesh();
            triangleLensShiftObj.layer = LayerMask.NameToLayer("IIASurfaceLayer");
            triangleLensShiftObj.transform.SetParent(projector.transform);
            triangleLensShiftObj.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            MeshFilter meshFilter = triangleLensShiftObj.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = triangleLensShiftObj.AddComponent<MeshRenderer>();
            meshRenderer.receiveShadows = false;
            meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
            meshRenderer.material = lensShiftMaterial;
            meshFilter.sharedMesh = triangleLensShiftMesh;
            lensShiftMaterial.color = new Color(0, 1, 0.5723f);
        }

        /// <summary>
        ///  RenderTexture作成
        /// </summary>
        private void CreateCookie()
        {
            // No depth buffer (0 bits), ARGB32 colour only. Clamp wrapping stops the cookie edge
            // from repeating outside the frame.
            cookie = new RenderTexture(cookieWidth, cookieHeight, 0, RenderTextureFormat.ARGB32);
            cookie.wrapMode = TextureWrapMode.Clamp;
            cookie.useMipMap = false;
            cookie.filterMode = FilterMode.Bilinear;
            cookie.format = RenderTextureFormat.ARGB32;
        }
        /// <summary>
        ///  テクスチャ転送Handlerを作成
        /// </summary>
        private void CreateProjectorImageSender()
        {
            // The sender holds the old texture's native pointer, so it is deleted before that
            // texture.
            if (sender != IntPtr.Zero)
            {
                UnityCommunicationNativeManager.Instance.DeleteTextureSender(sender);
                sender = IntPtr.Zero;
            }

            if (projectorImage)
            {
                GameObject.Destroy(projectorImage);
            }
            // Direct3D 11 gets BGRA byte order, other APIs RGBA. The native pointer is handed to
            // the sender, so the sender must be deleted before this texture is destroyed.
            if (deviceType == GraphicsDeviceType.Direct3D11)
                projectorImage = new Texture2D(imageWidth, imageHeight, TextureFormat.BGRA32, false);
            else
                projectorImage = new Texture2D(imageWidth, imageHeight, TextureFormat.RGBA32, false);
            projectorImage.filterMode = FilterMode.Bilinear;
            projectorImage.Apply();
            // The sender receives the GPU texture pointer. The plugin event issued in
            // RenderTextureTask later writes frames into this texture.
            sender = UnityCommunicationNativeManager.Instance.CreateTextureSender(projectorImage.GetNativeTexturePtr());
        }
        /// <summary>
        /// プロジェクター作成
        /// </summary>
        private void CreateProjector()
        {
            // The light lives on its own child object named component, so it can be moved between
            // _model and the loaded model without moving anything else.
            var go = new GameObject("component");
            projector = go.AddComponent<Light>();
            // Spot light with range 1000, soft shadows and per-pixel rendering. The cone angle is
            // set later by CalculateProjectiveRatioDef.
            projector.type = UnityEngine.LightType.Spot;
            projector.intensity = 10;
            projector.range = 1000;
            projector.cookie = cookie;
            projector.shadows = LightShadows.Soft;
            // Only the IIAScene layer is lit, so overlays on IIASurfaceLayer never receive the
            // projection.
            projector.cullingMask = 1 << LayerMask.NameToLayer("IIAScene");
            projector.renderMode = LightRenderMode.ForcePixel;
            // During CreateObj no model has been loaded yet, so the light starts under _model.
            // LoadProjectorModel reparents it later.
            if (projectorModel)
            {
                go.transform.parent = projectorModel.transform;
            }
            else
            {
                go.transform.parent = _model.transform;
            }

            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;

            // PREVIEW uses a fixed intensity and shows the light only when dispProjectionArea is
            // set, while EDIT derives the intensity from the illuminance. EditModeChange repeats
            // the same switch on every mode change.
            switch (editModeType)
            {
                case EditModeType.PREVIEW:
                    projector.intensity = 15;
                    projector.enabled = m_data.AppearanceObject.dispProjectionArea && !data.Hide;
                    break;
                case EditModeType.Edit:
                    SetIlluminance(m_data.AppearanceObject.illuminance);
                    projector.enabled = !data.Hide;
                    break;
                default:
                    projector.enabled = !data.Hide;
                    break;
            }
        }

        /// <summary>
        /// Single entry point used by every setter. The lens type picks the rectangular or the
        /// fisheye cone, and both paths finish by re-baking the cookie.
        /// </summary>
        private void CalculateProjectiveRatioDef()
        {
            if (m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.ZoomLens)
            {
                CalculateProjectiveRatio();
            }
            else
            {
                CalculateProjectiveRatioFishEyes();
            }
        }

        private void CalculateProjectiveRatio1()
        {
            if (projectiveRatio > 0)
            {
                float projectiveRatioOriginalAspect = (float)m_data.ProjectorAndLensTypeObject.defaultAspect.x / m_data.ProjectorAndLensTypeObject.defaultAspect.y;
                aspectRatio = (float)m_data.ProjectorAndLensTypeObject.aspect.x / m_data.ProjectorAndLensTypeObject.aspect.y;
                if (aspectRatio > projectiveRatioOriginalAspect)
                {
                    // 0.7071 is 1/√2. The cone covers a square whose half-side is the half-width,
                    // because the cookie is square.
                    spotAngle = Mathf.Atan(1f / projectiveRatio * 0.70710676908493f) * 2 * Mathf.Rad2Deg;
                }
                else
                {
                    float im_width = 1f / projectiveRatio / projectiveRatioOriginalAspect;
                    spotAngle = Mathf.Atan(im_width * aspectRatio * 0.70710676908493f) * 2 * Mathf.Rad2Deg;
                }

                projector.innerSpotAngle = projector.spotAngle = spotAngle;
            }
        }

        /// <summary>
        /// Works on a native image that is 1 / projectiveRatio wide at depth 1. im_width and
        /// im_height are the native panel, and fwidth and fheight the target frame fitted inside
        /// it.
        /// </summary>
        private void CalculateProjectiveRatio()
        {
            if (projectiveRatio > 0)
            {
                float width = 1f;
                float im_width = width / projectiveRatio;
                float im_height = im_width / defaultAspect;

                float fwidth = 0f;
                float fheight = 0f;

                if (aspectRatio < defaultAspect)
                {
                    fheight = width / projectiveRatio / defaultAspect;
                    fwidth = fheight * aspectRatio;
                }
                else
                {
                    fwidth = width / projectiveRatio;
                    fheight = fwidth / aspectRatio;
                }

                float tx = im_width * translationX;
                float ty = im_height * translationY;

                tx = (float)-fwidth * 0.5f + tx;
                ty = (float)fheight * 0.5f + ty;

                float nx = (float)fwidth * 0.5f + Mathf.Abs(im_width * translationX);
                float ny = (float)fheight * 0.5f + Mathf.Abs(im_height * translationY);

                // The cone must contain the shifted frame. rx is twice the larger half-extent
                // including the shift, and atan(rx/√2) is the half-angle to the corner of that
                // square. Example: no shift, 0.375 × 0.281 → rx 0.375 → spot ≈ 29.7°.
                float rx = Mathf.Max(nx, ny) * 2;

                // Example with the 0.375 × 0.281 frame and translationX 0.1: nx = 0.1875 + 0.0375
                // = 0.225, so rx = 0.45, the spot angle is about 35.3° and proParms.y becomes 1.2.
                spotAngle = Mathf.Atan(rx * 0.70710676908493f) * 2 * Mathf.Rad2Deg;

                projector.innerSpotAngle = projector.spotAngle = spotAngle;
                proParms.x = aspectRatio;
                // Tells the shader how much of the square cookie the frame width fills and how far
                // to offset it. They must be set before the Blit below bakes the cookie.
                proParms.y = rx / fwidth;
                // This reduces to −translationX · im_width / fwidth. With a 4:3 frame on a 16:9
                // panel, im_width / fwidth ≈ 1.333, so a shift of 0.1 gives −0.133.
                proParms.z = -translationX * (1 + (im_width - fwidth) / fwidth);
                proParms.w = -translationY * (1 + (im_height - fheight) / fheight);
                // Clearing w sends the shader down the standard path.
                proParmsFls.w = 0.0f;

                shader.SetVector("_ProParms", proParms);
                shader.SetVector("_ProParmsFls", proParmsFls);

                // PREVIEW bakes the solid colour area into the cookie; other modes bake the
                // projected image.
                if (editModeType == EditModeType.PREVIEW)
                {
                    Graphics.Blit(projectorAreaTexture, cookie, shader);
                }
                else
                {
                    Graphics.Blit(projectorImage, cookie, shader);
                }
            }
        }

        private void CalculateProjectiveRatioFishEyes()
        {
            if (projectiveRatio > 0)
            {
                // Samples the four grid corners at the current shift. The widest |x| and |y| among
                // them give a box around the axis that contains every corner.
                Vector3 v1 = DrawCalculation(calcDataFisheye, 0, 0);
                Vector3 v2 = DrawCalculation(calcDataFisheye, 0, calcDataFisheye.CalcGridResolutionV - 1);
                Vector3 v3 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, 0);
                Vector3 v4 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, calcDataFisheye.CalcGridResolutionV - 1);

                float maxWidth = Mathf.Max(Mathf.Max(Mathf.Abs(v1.x), Mathf.Abs(v2.x)), Mathf.Max(Mathf.Abs(v3.x), Mathf.Abs(v4.x)));
                float maxHeight = Mathf.Max(Mathf.Max(Mathf.Abs(v1.y), Mathf.Abs(v2.y)), Mathf.Max(Mathf.Abs(v3.y), Mathf.Abs(v4.y)));
                // Doubling the largest half-extent makes the box symmetric, so a shifted frame
                // still fits inside a cone centred on the axis.
                float width = Mathf.Abs(maxWidth * 2.0f);
                float height = Mathf.Abs(maxHeight * 2.0f);

                float fwidth = width;

                float halfwidth = fwidth * 0.5f;
                float halfheight = height * 0.5f;

                // Corner directions have z = 1, so x and y are tangents. The half-diagonal's
                // arctangent gives the cone half-angle that covers every corner.
                float maxLen = Mathf.Sqrt(halfwidth * halfwidth + halfheight * halfheight);

                spotAngle = Mathf.Atan(maxLen) * 2 * Mathf.Rad2Deg;
                projector.innerSpotAngle = projector.spotAngle = spotAngle;

                // w = 1 selects the fisheye path in the shader; the standard path writes 0.
                proParmsFls.x = (float)calcDataFisheye.f * (1 / calcDataFisheye.PanelSize.Height);
                proParmsFls.y = maxLen * 2;
                proParmsFls.w = 1.0f;

                // On this path the offsets go to the shader unscaled, unlike the standard path,
                // which multiplies them by im_width / fwidth.
                proParms.x = aspectRatio;
                proParms.z = -translationX;
                proParms.w = -translationY;

                shader.SetVector("_ProParms", proParms);
                shader.SetVector("_ProParmsFls", proParmsFls);

                if (editModeType == EditModeType.PREVIEW)
                {
                    Graphics.Blit(projectorAreaTexture, cookie, shader);
                }
                else
                {
                    Graphics.Blit(projectorImage, cookie, shader);
                }
            }
        }

        /// <summary>
        /// Maps a fisheye panel position (h, v) to a projector-local direction, with the off-axis
        /// angle equal to radial panel distance over f. Example: posx = f·π/4 and posy 0 give rad
        /// π/4, phi π/2 and b = −1, so the direction is (1, 0, 1), 45° off axis.
        /// </summary>
        Vector3 DrawCalculation(CalcData co, float h, float v)
        {
            // Both resolutions must exceed 1, because each appears as a (res − 1) divisor below.
            int res1 = co.CalcGridResolutionH;
            int res2 = co.CalcGridResolutionV;

            // Calculation
            Vector3 pro_vec = Vector3.zero;
            // h runs over 0..res1−1 and maps to −0.5..+0.5 panel widths, plus the horizontal
            // shift. With res1 = 100: h = 0 gives −0.5·Width and h = 99 gives +0.5·Width.
            float posx = ((-0.5f) + h / (res1 - 1) + co.LensShiftH) * co.PanelSize.Width;                   // Horizontal position on panel
            // v = res2−1 maps to +0.5 and v = 0 to −0.5 panel heights, minus the vertical shift.
            // Callers pass fractional h and v as well as whole grid indices.
            float posy = (0.5f - (float)((res2 - 1) - v) / (res2 - 1) - co.LensShiftV) * co.PanelSize.Height;      // Vertical position on panel

            // rad is the off-axis angle in radians: radial panel distance divided by the focal
            // length f. f must be non-zero.
            float rad = Mathf.Sqrt(posx * posx + posy * posy) / (float)co.f;                     // Angle from the center axis
            // The sign picks the hemisphere. Up to 90° off axis (rad ≤ π/2) sign is −1, so b =
            // −tan(rad) and z ends up as +1. Past 90° sign is +1 and z is −1. The returned vector
            // is therefore a direction scaled to |z| = 1, not a point at a real distance.
            int sign = (rad <= Mathf.PI / 2) ? (-1) : (1);                  // Formula flickers without (decides the sign of transformation)
            float b = Mathf.Tan(rad) * sign;                                 // The length formed by imitating 'focal length' and 'angle'
            // Atan2(x, y) measures phi from the +y axis. The origin is guarded because the panel
            // centre has no defined direction.
            float phi = (0 == posx && 0 == posy) ? 0 : Mathf.Atan2(posx, posy);  // Rotated angle
            pro_vec.x = -1.0f * Mathf.Sin(phi) * b;                          // - is needed
            pro_vec.y = Mathf.Cos(phi) * b;                             // - is not needed
            pro_vec.z = (float)co.D - sign;
            // Adding and then removing D cancels out, so z is just −sign. D has no effect on the
            // result.
            pro_vec.z -= co.D;
            return pro_vec;
        }

        /// <summary>
        /// Copies any texture into projectorImage by a GPU blit and read-back. The cookie is not
        /// touched and shows the new image only after the next Blit.
        /// </summary>
        public void SetProjectorImage(Texture2D texture)
        {
            RenderTexture previous;
            if (!texture)
            {
                texture = new Texture2D(32, 32);
                for (int i = 0; i < texture.width; i++)
                {
                    for (int j = 0; j < texture.height; j++)
                    {
                        texture.SetPixel(i, j, UnityEngine.Color.black);
                    }
                }
                texture.Apply();
            }
            // A null texture is replaced by a 32 × 32 black one. The blit rescales any input to
            // projectorImage's size before it is read back, and the active target is restored
            // afterwards. projectorImage must already exist.
            previous = RenderTexture.active;
            var tmp = RenderTexture.GetTemporary(projectorImage.width, projectorImage.height);
            Graphics.Blit(texture, tmp);
            // ReadPixels copies from whichever target is active, so tmp has to be active at this
            // point.
            RenderTexture.active = tmp;
            projectorImage.ReadPixels(new Rect(0, 0, projectorImage.width, projectorImage.height), 0, 0);
            projectorImage.Apply();
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(tmp);
        }
        /// <summary>
        /// 照度を設定する
        /// </summary>
        /// <param name="illuminance">照度(ルクス)</param>
        public void SetIlluminance(double illuminance)
        {
            // Without a light, nothing is stored either; the projector check guards both the data
            // write and the intensity.
            if (projector)
            {
                m_data.AppearanceObject.illuminance = illuminance;
                if (editModeType == EditModeType.Edit)//シミュレーションのみ
                {
                    // illuminance is a percentage (100 = nominal). Intensity is only recomputed in
                    // EDIT mode, but the value is stored in every mode.
                    float intensity = (float)(m_data.ProjectorAndLensTypeObject.Brightness1 * (m_data.AppearanceObject.illuminance / 100.0) * ConvertLensTransmittance() * SettingProBrightness);
                    // Example: Brightness1 5000, illuminance 100, transmittance 1 and
                    // SettingProBrightness 100 give 5000 × 1 × 1 × 100 / 50000 = 10.
                    intensity /= 50000;
                    projector.intensity = intensity;
                }
            }
        }

        public void SetZoom(double zoom)
        {
            if (projector)
            {
                if (m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.ZoomLens)
                {
                    // A standard lens converts the zoom value to a throw ratio. A fisheye ignores
                    // non-positive zoom and keeps the previous value.
                    projectiveRatio = GetCaluclateProjectiveRatio(m_data.ProjectorAndLensTypeObject, (float)zoom);
                }
                else if (zoom > 0)
                {
                    projectiveRatio = (float)zoom;
                }
                // The raw zoom is stored after the conversion. ConvertLensTransmittance reads it
                // from here for its Wide/Tele blend.
                m_data.AdjustInfo.LensZoom = zoom;
                CalculateProjectiveRatioDef();
            }
        }

        public void SetLensShiftH(double shifth)
        {
            // The shift is stored before the light check, so a value set before CreateObj is still
            // picked up when SetLensType recomputes translationX.
            m_data.AdjustInfo.LensShiftH = shifth;
            if (projector)
            {
                // 25 becomes 0.25 of the native image width. The fisheye parameter set gets the
                // same fraction.
                translationX = (float)(m_data.AdjustInfo.LensShiftH / 100f);
                calcDataFisheye.LensShiftH = translationX;
                CalculateProjectiveRatioDef();
            }
        }

        public void SetLensShiftV(double shiftv)
        {
            m_data.AdjustInfo.LensShiftV = shiftv;
            if (projector)
            {
                // Shift is given in percent: 25 becomes 0.25 of the native image. The lens's
                // vertical offset is added so that the frame and the LensShiftVp polygon share one
                // frame.
                translationY = (float)(m_data.AdjustInfo.LensShiftV / 100f + m_data.ProjectorAndLensTypeObject.LensShiftOffsetV);
                calcDataFisheye.LensShiftV = translationY;
                CalculateProjectiveRatioDef();
            }
        }

        public void SetLensType(ProjectorLensTypeObject lensType, bool isLoadProModel = true)
        {
            // Writes the lens into the data and resets LensZoom to the lens's default zoom, so any
            // earlier zoom setting is replaced.
            m_data.ProjectorAndLensTypeObject = lensType;
            m_data.ProjectorInfo.LensName = lensType.LensName;
            m_data.AdjustInfo.LensZoom = lensType.Zoom;

            // Both aspects are needed before the fisheye panel width below, which scales by their
            // ratio.
            defaultAspect = (float)m_data.ProjectorAndLensTypeObject.defaultAspect.x / m_data.ProjectorAndLensTypeObject.defaultAspect.y;
            aspectRatio = (float)m_data.ProjectorAndLensTypeObject.aspect.x / m_data.ProjectorAndLensTypeObject.aspect.y;

            try
            {
                // Conversion failure falls back to a ratio of 1 rather than leaving a stale value.
                if (m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.ZoomLens)
                    projectiveRatio = GetCaluclateProjectiveRatio(lensType, System.Convert.ToSingle(lensType.Zoom));
                else
                    projectiveRatio = System.Convert.ToSingle(lensType.Zoom);
            }
            catch
            {
                projectiveRatio = 1f;
            }

            // Rebuilt from the lens on every call, so LensShiftOffsetV is added exactly once.
            localLensShiftVps = new LensShiftVp[m_data.ProjectorAndLensTypeObject.LensShiftVp.Length];
            for (int i = 0; i < m_data.ProjectorAndLensTypeObject.LensShiftVp.Length; i++)
            {
                localLensShiftVps[i] = new LensShiftVp();
                localLensShiftVps[i].x = m_data.ProjectorAndLensTypeObject.LensShiftVp[i].x;
                // The same vertical offset is applied to the limit polygon as to translationY, so
                // comparing them stays consistent.
                localLensShiftVps[i].y = m_data.ProjectorAndLensTypeObject.LensShiftVp[i].y + m_data.ProjectorAndLensTypeObject.LensShiftOffsetV;
            }

            // The translations are recomputed from the stored percentages so that they follow the
            // new lens's LensShiftOffsetV.
            translationY = (float)(m_data.AdjustInfo.LensShiftV / 100f + m_data.ProjectorAndLensTypeObject.LensShiftOffsetV);
            translationX = (float)(m_data.AdjustInfo.LensShiftH / 100f);

            bool tmpFish = m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.FisheyeLens;

            if (isLensFisheye != tmpFish)
            {
                isLensFisheye = tmpFish;
                // The standard and fisheye outlines have different vertex counts. Clearing every
                // overlay mesh stops stale indices from outliving the vertex layout.
                triangleMesh.Clear();
                triangleLineMesh.Clear();
                triangleLensShiftMesh.Clear();
                triangleMeshMesh.Clear();
            }


            if (m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.FisheyeLens)
            {
                // On the fisheye path projectiveRatio is read only by the zero, NaN and > 0
                // guards, so 1 keeps those passing regardless of the zoom conversion above.
                projectiveRatio = 1;
                panelSizeFisheye.Diagonal = m_data.ProjectorAndLensTypeObject.PanelDiagonal;
                panelSizeFisheye.Height = m_data.ProjectorAndLensTypeObject.PanelHeight;
                // The fisheye panel width is scaled to the target aspect. Native 16:9 with target
                // 4:3 gives 0.75 × width.
                panelSizeFisheye.Width = m_data.ProjectorAndLensTypeObject.PanelWidth * aspectRatio / defaultAspect;

                // Resolution 100 makes 0..99 the valid DrawCalculation range, the range every
                // fisheye caller uses.
                calcDataFisheye.CalcGridResolutionH = fisheyeDetectionCount;
                calcDataFisheye.CalcGridResolutionV = fisheyeDetectionCount;
                calcDataFisheye.LensShiftH = translationX;
                calcDataFisheye.LensShiftV = translationY;
                calcDataFisheye.F = m_data.ProjectorAndLensTypeObject.F;
                calcDataFisheye.f = m_data.ProjectorAndLensTypeObject.f;
                calcDataFisheye.D = m_data.ProjectorAndLensTypeObject.D;
                calcDataFisheye.PanelSize = panelSizeFisheye;

                calcDataFisheyeDefault.CalcGridResolutionH = fisheyeDetectionCount;
                calcDataFisheyeDefault.CalcGridResolutionV = fisheyeDetectionCount;
                calcDataFisheyeDefault.LensShiftH = 0;
                calcDataFisheyeDefault.LensShiftV = 0;
                calcDataFisheyeDefault.F = m_data.ProjectorAndLensTypeObject.F;
                calcDataFisheyeDefault.f = m_data.ProjectorAndLensTypeObject.f;
                calcDataFisheyeDefault.D = m_data.ProjectorAndLensTypeObject.D;
                calcDataFisheyeDefault.PanelSize = panelSizeFisheye;


                // Unshifted, unscaled copy. Its corner sets the scale of the lens-shift polygon,
                // so the limits do not move with shift or aspect.
                calcDataFisheyeDefaultShiftAndAspect.CalcGridResolutionH = fisheyeDetectionCount;
                calcDataFisheyeDefaultShiftAndAspect.CalcGridResolutionV = fisheyeDetectionCount;
                calcDataFisheyeDefaultShiftAndAspect.LensShiftH = 0;
                calcDataFisheyeDefaultShiftAndAspect.LensShiftV = 0;
                calcDataFisheyeDefaultShiftAndAspect.F = m_data.ProjectorAndLensTypeObject.F;
                calcDataFisheyeDefaultShiftAndAspect.f = m_data.ProjectorAndLensTypeObject.f;
                calcDataFisheyeDefaultShiftAndAspect.D = m_data.ProjectorAndLensTypeObject.D;
                calcDataFisheyeDefaultShiftAndAspect.PanelSize = new PanelSize();
                calcDataFisheyeDefaultShiftAndAspect.PanelSize.Diagonal = m_data.ProjectorAndLensTypeObject.PanelDiagonal;
                calcDataFisheyeDefaultShiftAndAspect.PanelSize.Height = m_data.ProjectorAndLensTypeObject.PanelHeight;
                calcDataFisheyeDefaultShiftAndAspect.PanelSize.Width = m_data.ProjectorAndLensTypeObject.PanelWidth;
            }

            // Everything below needs the light. Before CreateProjector, only data and fields are
            // updated.
            if (projector)
            {
                CalculateProjectiveRatioDef();
                if (isLoadProModel)
                {
                    // The model file is reloaded on every lens application unless the caller
                    // passes false.
                    LoadProjectorModel();
                }
            }
        }

        /// <summary>
        /// 投影画像更新コントローラ
        /// </summary>
        /// <returns></returns>
        IEnumerator RenderTextureTask()
        {
            // The loop never exits by itself; it ends only when Destroy stops the coroutine.
            while (true)
            {
                // Runs once per rendered frame, after rendering. While editing and visible, the
                // wait below limits image pushes to about 20 per second.
                yield return new WaitForEndOfFrame();
                // runState comes from the base entity. While it is false, or outside EDIT, or
                // while hidden, each pass only waits for the end of the next frame.
                if (runState)
                {
                    if (projector != null)
                    {
                        if (editModeType == EditModeType.Edit)
                        {
                            if (data.Hide == false)
                            {
                                // Without a sender there is no image source, so neither the upload
                                // nor the bake runs; the 0.05 s wait still applies.
                                if (sender != IntPtr.Zero)
                                {
                                    // The plugin first uploads the frames the image provider
                                    // rendered into the senders' textures, then the image is baked.
                                    GL.IssuePluginEvent(UnityCommunicationNativeManager.Instance.UpdateTextureImage(), 0);
                                    UpdateProjectorImage();
                                }
                                yield return new WaitForSeconds(0.05f);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 見た目更新
        /// </summary>
        /// <param name="appearance"></param>
        public void RefreshAppearance(ProjectorAppearanceObject appearance = null)
        {
            // A null argument keeps the current appearance and only re-applies it.
            if (appearance != null)
            {
                m_data.AppearanceObject = appearance;
            }
            // SetIlluminance changes the intensity only in EDIT mode, while the colours are
            // re-applied in every mode.
            SetIlluminance(m_data.AppearanceObject.illuminance);
            AppearanceProjectorModelColor();
        }

        /// <summary>
        /// Rectangular-lens overlay rebuild. It builds the frame at depth 10, raycasts the outline,
        /// fan, grid and lens-shift edges onto IIAScene surfaces, checks the lens-shift limits and
        /// positions the measurement labels.
        /// </summary>
        private void SurfaceTick(float interval)
        {
            surfaceTickTime += Time.deltaTime;
            // Overlays are rebuilt at most once per interval, because each rebuild casts several
            // hundred rays. The timer resets only after the interval is exceeded.
            if (surfaceTickTime <= interval)
            {
                return;
            }

            // In PREVIEW the light is on only with dispProjectionArea; in every other mode it
            // follows only the hide flag.
            if (editModeType == EditModeType.PREVIEW)//実機配置モードのみ
            {
                projector.enabled = m_data.AppearanceObject.dispProjectionArea && !data.Hide;
            }
            else
            {
                projector.enabled = !data.Hide;
            }

            // Every label is hidden first. Only labels whose point is visible this tick are shown
            // again further down.
            foreach (var item in viewMsgRects)
            {
                item.gameObject.SetActive(false);
            }

            // The timer resets only after the interval check has passed, so the next rebuild is at
            // least one interval away.
            surfaceTickTime = 0;
            // Outside PREVIEW, or when hidden, the overlays are switched off but lens-shift
            // validity is still recomputed. This keeps GetLensShiftState and the UI current in
            // every mode.
            if (editModeType != EditModeType.PREVIEW || data.Hide)//実機配置以外で描画しない
            {
                triangleLensShiftObj.SetActive(false);
                triangleLineObj.SetActive(false);
                triangleMeshObj.SetActive(false);
                triangleObj.SetActive(false);

                // Intensity is recomputed only for an enabled light, and SetIlluminance changes it
                // only in EDIT mode.
                if (projector.enabled)
                    SetIlluminance(m_data.AppearanceObject.illuminance);
                CalcLensShiftState();

                return;
            }

            // Projector object's aspectRatio == 0. It needn't calculation.
            if (projectiveRatio == 0 || aspectRatio == 0 || float.IsNaN(projectiveRatio) || float.IsNaN(aspectRatio))
            {
                return;
            }
            // Every display flag below is read from this one appearance object.
            ProjectorAppearanceObject surface = m_data.AppearanceObject;

            // Nothing to draw, so all overlays are hidden and the raycasting below is skipped.
            if (!surface.dispProjectionArea && !surface.dispLine && surface.mesh == 0 && !surface.dispTriangle && !surface.dispLensShiftArea)
            {
                triangleLensShiftObj.SetActive(false);
                triangleLineObj.SetActive(false);
                triangleMeshObj.SetActive(false);
                triangleObj.SetActive(false);
                return;
            }

            // The frustum is evaluated at depth 10 in projector-local units. The same 10 is used
            // in GetViewFrustum, GetGrid and CalcLensShiftState, and their corners must match.
            float width = 10f;
            float im_width = width / projectiveRatio;
            float im_height = im_width / defaultAspect;

            float fwidth = 0f;
            float fheight = 0f;

            // Fit the target aspect inside the native panel. A narrower target keeps the native
            // height; a wider one keeps the full width. Example: ratio 2, native 16:9, target 4:3
            // → height 10/2/1.778 ≈ 2.81 and width ≈ 3.75.
            if (aspectRatio < defaultAspect)
            {
                fheight = width / projectiveRatio / defaultAspect;
                fwidth = fheight * aspectRatio;
            }
            else
            {
                fwidth = width / projectiveRatio;
                fheight = fwidth / aspectRatio;
            }
            // The shift is a fraction of the full native image, not of the cropped frame.
            // translationX = 0.1 with im_width 5 moves the frame 0.5 units.
            float tx = im_width * translationX;
            float ty = im_height * translationY;

            tx = (float)-fwidth * 0.5f + tx;
            ty = (float)fheight * 0.5f + ty;

            // Corner order: 0 top-left, 1 top-right, 2 bottom-right, 3 bottom-left, all at depth
            // width. Index 4 is the lens origin.
            stum[0].x = tx;
            stum[0].y = ty;
            stum[0].z = width;
            stum[1].x = tx + fwidth;
            stum[1].y = ty;
            stum[1].z = width;
            stum[2].x = tx + fwidth;
            stum[2].y = ty - fheight;
            stum[2].z = width;
            stum[3].x = tx;
            stum[3].y = ty - fheight;
            stum[3].z = width;
            stum[4].x = 0;
            stum[4].y = 0;
            stum[4].z = 0;

            // stums takes only x and y of each corner; the Vector2 conversion drops the depth.
            stums.Clear();
            stums.Add(stum[0]);
            stums.Add(stum[1]);
            stums.Add(stum[2]);
            stums.Add(stum[3]);

            // All working lists are emptied before any branch appends to them, so every rebuild
            // starts again from the apex.
            triangleVertices.Clear();
            triangleTriangles.Clear();
            triangleLineTriangles.Clear();
            triangleMeshVertices.Clear();
            triangleMeshTriangles.Clear();

            // The outline edges are sampled when any of outline, grid or fan is shown, because the
            // fan and the outline object both read triangleVertices.
            if (surface.dispLine || surface.mesh != 0 || surface.dispTriangle)
            {
                triangleVertices.Add(Vector3.zero);//始点

                // Four edges in ring order 0→1, 1→2, 2→3, 3→0 give 1 + 4 × 101 = 405 vertices
                // counting the apex.
                DrawProjection3DTriangle(projector.transform, stum[0], stum[1], (float)m_data.AdjustInfo.DistanceMin, triangleVertices, triangleTriangles);
                DrawProjection3DTriangle(projector.transform, stum[1], stum[2], (float)m_data.AdjustInfo.DistanceMin, triangleVertices, triangleTriangles);
                DrawProjection3DTriangle(projector.transform, stum[2], stum[3], (float)m_data.AdjustInfo.DistanceMin, triangleVertices, triangleTriangles);
                DrawProjection3DTriangle(projector.transform, stum[3], stum[0], (float)m_data.AdjustInfo.DistanceMin, triangleVertices, triangleTriangles);
            }

            if (surface.dispLine || surface.mesh != 0)
            {
                // Joins consecutive outline samples into one loop. The four corner rays are added
                // below only when dispLine is set.
                DrawAll3DLines(projector.transform, triangleVertices, triangleLineTriangles);
            }


            if (surface.dispLine)
            {
                // Four lines from the apex to the first vertex of each edge. Each edge holds
                // detectionCount + 1 vertices starting at index 1, so with 100 these are 1, 102,
                // 203 and 304 — the four corners.
                triangleLineTriangles.Add(0);
                triangleLineTriangles.Add(1);
                triangleLineTriangles.Add(0);
                triangleLineTriangles.Add(detectionCount + 1);
                triangleLineTriangles.Add(0);
                triangleLineTriangles.Add((detectionCount + 1) * 2);
                triangleLineTriangles.Add(0);
                triangleLineTriangles.Add((detectionCount + 1) * 3);
            }

            if (surface.mesh != 0)
            {
                if (surface.mesh == 1)//格子×２
                {
                    // The mesh == 1 grid is a cross. v1→v2 joins the midpoints of the right and
                    // left edges, and v3→v4 joins the midpoints of the top and bottom edges. The
                    // two lines have equal vertex counts, so the list splits at Count / 2.
                    Vector3 v1 = stum[1] + (stum[2] - stum[1]) * 0.5f;
                    Vector3 v2 = stum[0] + (stum[3] - stum[0]) * 0.5f;
                    Vector3 v3 = stum[0] + (stum[1] - stum[0]) * 0.5f;
                    Vector3 v4 = stum[3] + (stum[2] - stum[3]) * 0.5f;

                    // Grid lines pass null for triangles, so they add vertices without any fan
                    // indices.
                    DrawProjection3DTriangle(projector.transform, v1, v2, (float)m_data.AdjustInfo.DistanceMin, triangleMeshVertices, null);
                    DrawProjection3DTriangle(projector.transform, v3, v4, (float)m_data.AdjustInfo.DistanceMin, triangleMeshVertices, null);

                    Draw3DLines(projector.transform, triangleMeshVertices, triangleMeshTriangles, 0, triangleMeshVertices.Count / 2);
                    Draw3DLines(projector.transform, triangleMeshVertices, triangleMeshTriangles, triangleMeshVertices.Count / 2, triangleMeshVertices.Count);
                }
                else if (surface.mesh == 2)//格子21x21
                {
                    // Nine interior lines at tenths between the right and left edges, then eleven
                    // lines at tenths from the left to the right border (i = 10..20, borders
                    // included). Line n occupies vertices (detectionCount + 1)·(n − 1) up to
                    // (detectionCount + 1)·n.
                    for (int i = 1; i < 10; i++)
                    {
                        Vector3 v1 = stum[1] + ((stum[2] - stum[1]) / 10.0f) * i;
                        Vector3 v2 = stum[0] + ((stum[3] - stum[0]) / 10.0f) * i;

                        DrawProjection3DTriangle(projector.transform, v1, v2, (float)m_data.AdjustInfo.DistanceMin, triangleMeshVertices, null);
                        // Example: i = 3 covers vertices 202 to 302, the third line's 101 samples.
                        Draw3DLines(projector.transform, triangleMeshVertices, triangleMeshTriangles, (detectionCount + 1) * (i - 1), (detectionCount + 1) * i);
                    }

                    for (int i = 10; i < 21; i++)
                    {
                        Vector3 v1 = stum[0] + ((stum[1] - stum[0]) / 10.0f) * (i - 10);
                        Vector3 v2 = stum[3] + ((stum[2] - stum[3]) / 10.0f) * (i - 10);

                        DrawProjection3DTriangle(projector.transform, v1, v2, (float)m_data.AdjustInfo.DistanceMin, triangleMeshVertices, null);

                        // The column lines continue the same numbering, so i = 10 starts at vertex
                        // 909.
                        Draw3DLines(projector.transform, triangleMeshVertices, triangleMeshTriangles, (detectionCount + 1) * (i - 1), (detectionCount + 1) * i);
                    }
                }
            }

            // At least two lens-shift vertices are needed to form an edge. The loop walks
            // consecutive pairs and, on the last pair, also closes last → first, giving one
            // polyline of detectionCount + 1 vertices per edge.
            if (surface.dispLensShiftArea && localLensShiftVps != null && localLensShiftVps.Length > 1)
            {
                triangleLensShiftVertices.Clear();
                triangleLensShiftTriangles.Clear();
                lensShifts.Clear();
                for (int i = 0; i < localLensShiftVps.Length - 1; i++)
                {
                    // Limit vertices are image fractions scaled by the native image size at depth
                    // 10, the same scale used for the shift in tx and ty.
                    Vector3 v1 = new Vector3(im_width * localLensShiftVps[i].x, im_height * localLensShiftVps[i].y, width);
                    Vector3 v2 = new Vector3(im_width * localLensShiftVps[i + 1].x, im_height * localLensShiftVps[i + 1].y, width);

                    // Only the first vertex of each pair is added, plus the last vertex once, so
                    // every polygon vertex appears exactly once in lensShifts.
                    lensShifts.Add(v1);

                    DrawProjection3DTriangle(projector.transform, v1, v2, (float)m_data.AdjustInfo.DistanceMin, triangleLensShiftVertices, null);
                    // Edge i occupies the vertices from (detectionCount + 1)·i onward, and the
                    // closing edge takes the slot after the last pair.
                    Draw3DLines(projector.transform, triangleLensShiftVertices, triangleLensShiftTriangles, (detectionCount + 1) * i, (detectionCount + 1) * (i + 1));
                    if (i == localLensShiftVps.Length - 2)
                    {
                        lensShifts.Add(v2);
                        Vector3 v3 = new Vector3(im_width * localLensShiftVps[localLensShiftVps.Length - 1].x, im_height * localLensShiftVps[localLensShiftVps.Length - 1].y, width);
                        Vector3 v4 = new Vector3(im_width * localLensShiftVps[0].x, im_height * localLensShiftVps[0].y, width);

                        DrawProjection3DTriangle(projector.transform, v3, v4, (float)m_data.AdjustInfo.DistanceMin, triangleLensShiftVertices, null);
                        Draw3DLines(projector.transform, triangleLensShiftVertices, triangleLensShiftTriangles, (detectionCount + 1) * (i + 1), (detectionCount + 1) * (i + 2));
                    }
                }
                // Green when every frame corner lies inside or on the lens-shift polygon, red
                // otherwise.
                if (IsPolygonInsidePolygon(lensShifts, stums))
                {
                    lensShiftMaterial.color = new Color(0, 1, 0, 0.98f);
                }
                else
                {
                    lensShiftMaterial.color = new Color(1, 0, 0, 0.98f);
                }
            }

            if (!surface.dispLensShiftArea && localLensShiftVps != null && localLensShiftVps.Length > 1)
            {
                lensShifts.Clear();
                for (int i = 0; i < localLensShiftVps.Length - 1; i++)
                {
                    Vector3 v1 = new Vector3(im_width * localLensShiftVps[i].x, im_height * localLensShiftVps[i].y, width);
                    lensShifts.Add(v1);

                    if (i == localLensShiftVps.Length - 2)
                    {
                        Vector3 v2 = new Vector3(im_width * localLensShiftVps[i + 1].x, im_height * localLensShiftVps[i + 1].y, width);
                        lensShifts.Add(v2);
                    }
                }

                // The result is ignored on purpose. The call still updates validLensShiftState and
                // notifies the UI when it flips, even while the lens-shift area is not drawn.
                IsPolygonInsidePolygon(lensShifts, stums);
            }

            triangleObj.SetActive(surface.dispTriangle);
            if (surface.dispTriangle)
            {
                // Vertices are uploaded on every rebuild, because the landing points move whenever
                // the scene or the projector moves.
                triangleMesh.SetVertices(triangleVertices);
            }

            // The fan index pattern depends only on the vertex count, which is constant for a
            // standard lens, so it is uploaded only while the mesh has no triangles. SetLensType
            // clears the mesh when the lens family changes, which forces a re-upload.
            if (triangleMesh.triangles.Length == 0 && surface.dispTriangle)
            {
                triangleMesh.SetIndices(triangleTriangles, MeshTopology.Triangles, 0);
            }


            // For a rectangular lens the outline object is also shown whenever a grid is shown.
            triangleLineObj.SetActive((surface.dispLine || surface.mesh != 0));
            if (surface.dispLine || surface.mesh != 0)
            {
                triangleLineMesh.SetVertices(triangleVertices);
                // Outline indices are replaced on every rebuild, because the count depends on
                // whether the corner rays were added.
                triangleLineMesh.SetIndices(triangleLineTriangles, MeshTopology.Lines, 0);
                triangleLineMesh.RecalculateBounds();
            }

            if (surface.mesh != 0)
            {
                // A change of grid density changes the vertex count. The mesh is cleared first so
                // the old index buffer never points past the new vertices.
                if (isLensMeshCount != m_data.AppearanceObject.mesh)
                {
                    isLensMeshCount = m_data.AppearanceObject.mesh;
                    triangleMeshMesh.Clear();
                }

                // Grid vertices and indices are uploaded together, so index and vertex counts
                // always match after this point.
                triangleMeshMesh.SetVertices(triangleMeshVertices);
                triangleMeshMesh.SetIndices(triangleMeshTriangles, MeshTopology.Lines, 0);
                triangleMeshMesh.RecalculateBounds();
            }
            triangleMeshObj.SetActive(surface.mesh != 0);

            triangleLensShiftObj.SetActive(surface.dispLensShiftArea && localLensShiftVps != null && localLensShiftVps.Length > 1);

            if (surface.dispLensShiftArea && localLensShiftVps != null && localLensShiftVps.Length > 1)
            {
                triangleLensShiftMesh.SetVertices(triangleLensShiftVertices);
                triangleLensShiftMesh.SetIndices(triangleLensShiftTriangles, MeshTopology.Lines, 0);
                triangleLensShiftMesh.RecalculateBounds();
            }

            if (surface.mesh != 0 && surface.viewType != 0)
            {
                // Label rays are gathered only when both a grid and a label type are selected.
                GetMeshViewMsg((float)m_data.AdjustInfo.DistanceMin);
                Ray ray = new Ray();
                RaycastHit hit;
                // Visibility is judged from the Scene window's camera.
                var rayCamera = m_editor.GetWindow(RuntimeWindowType.Scene).Camera;

                for (int i = 0; i < meshViewMsgs.Count; i++)
                {
                    // A widget is created the first time its index is needed and then kept. All
                    // widgets were hidden at the start of this tick.
                    if (i >= viewMsgTexts.Count)
                    {
                        var newview = CameraEntityWidget.Instance.CreateViewInfo();
                        viewMsgTexts.Add(newview.GetComponentInChildren<TextMeshProUGUI>());
                        viewMsgRects.Add(newview);
                        newview.gameObject.SetActive(false);
                    }
                    // The stored projector-local point is turned back into world space for the
                    // camera test and the screen placement.
                    var startPoint = projector.transform.TransformPoint(meshViewMsgs[i][0]);
                    var nor = projector.transform.TransformDirection(meshViewMsgs[i][0]);
                    ray.origin = rayCamera.transform.position;
                    ray.direction = (startPoint - rayCamera.transform.position).normalized;
                    if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                    {
                        // Vector3 == in Unity is approximate. The label shows only when the first
                        // thing the camera ray hits is the grid point itself, so points hidden
                        // behind other geometry get no label.
                        if (hit.point == startPoint)
                        {
                            // The angle between the camera's forward direction and the surface
                            // normal is over 90° when the surface faces the camera. Labels on
                            // back-facing surfaces stay hidden.
                            if (180f - Vector3.Angle(rayCamera.transform.forward, meshViewMsgs[i][1]) < 90)
                            {
                                viewMsgRects[i].gameObject.SetActive(true);
                                // viewType 1 shows local coordinates, 2 illuminance, 3 the
                                // incidence angle and 4 the pixel size.
                                switch (m_data.AppearanceObject.viewType)
                                {
                                    case 1:
                                        // Projector-space coordinates to two decimals, where z is
                                        // the depth along the lens axis.
                                        Vector3 p = meshViewMsgs[i][0];
                                        viewMsgTexts[i].text = string.Format("({0},{1},{2})", p.x.ToString("f2"), p.y.ToString("f2"), p.z.ToString("f2"));
                                        viewMsgRects[i].sizeDelta = new Vector2(100, 20);
                                        break;
                                    case 2:
                                        Vector3 hitP = meshViewMsgs[i][0];
                                        {
                                            double a = 0;
                                            double b = 0;
                                            double c = 1;

                                            double x = hitP.x;
                                            double y = hitP.y;
                                            double z = hitP.z;

                                            double d = 0;
                                            double e = 0;
                                            double f = 0;

                                            // Brightness1 times the transmittance factor, which is
                                            // 1 unless IsServiceUseTransmittance is set.
                                            double brightness = m_data.ProjectorAndLensTypeObject.Brightness1 * ConvertLensTransmittance();

                                            double projectiveRatio = this.projectiveRatio;
                                            // This local aspectRatio is the image width-to-depth
                                            // product, not a screen aspect. Area = z² / (r² ·
                                            // defaultAspect) = width × height. Example: z = 3, r =
                                            // 1.5, 16:9 → width 2, height 1.125, area 2.25 m². The
                                            // area is then divided by the illuminance percentage.
                                            double aspectRatio = projectiveRatio * defaultAspect;

                                            // This is the distance to the plane z = 0 with normal
                                            // (0,0,1), which reduces to |z|.
                                            double distance = (Math.Abs((a * d + b * e + c * f) - (a * x + b * y + c * z)) / Math.Sqrt(Math.Pow(a, 2) + Math.Pow(b, 2) + Math.Pow(c, 2)));
                                            double area = (Math.Pow(distance, 2) / (aspectRatio * projectiveRatio)) / (m_data.AppearanceObject.illuminance / 100.0);
                                            // Example: brightness 5000 and area 2.25 m² at 100 %
                                            // give 5000 / 2.25 ≈ 2222.22 lx.
                                            double lux = (brightness / area);
                                            viewMsgTexts[i].text = string.Format("{0}lx", lux.ToString("f2"));
                                            viewMsgRects[i].sizeDelta = new Vector2(50, 20);
                                        }
                                        break;
                                    case 3:
                                        // Incidence angle: 0° when the projector ray meets the
                                        // surface head-on, rising towards 90° at grazing angles.
                                        float posError = 180f - Vector3.Angle(meshViewMsgs[i][1], meshViewMsgs[i][2]);
                                        viewMsgTexts[i].text = string.Format("{0}°", posError.ToString("f2"));
                                        viewMsgRects[i].sizeDelta = new Vector2(50, 20);
                                        break;
                                    case 4:
                                        if (m_data.ProjectorInfo.ResolutionWidth > 0 &&
                                            m_data.ProjectorInfo.ResolutionHeight > 0)
                                        {
                                            // Depth in mm divided by the zoom value gives the
                                            // image width at that depth; dividing by horizontal
                                            // resolution gives one pixel. Example: z = 3 m, zoom
                                            // 1.5, 1920 px → 3000 / 1.5 / 1920 ≈ 1.04 mm.
                                            float pixelSize = (float)(meshViewMsgs[i][0].z * 1000 / m_data.AdjustInfo.LensZoom);
                                            pixelSize = (float)(pixelSize / m_data.ProjectorInfo.ResolutionWidth);
                                            viewMsgTexts[i].text = string.Format("{0}mm", pixelSize.ToString("f2"));
                                            viewMsgRects[i].sizeDelta = new Vector2(50, 20);
                                        }
                                        break;
                                }
                                // The widget is moved to the screen-pixel position of the world
                                // point.
                                viewMsgRects[i].transform.position = RectTransformUtility.WorldToScreenPoint(rayCamera, startPoint);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fisheye counterpart of SurfaceTick. Borders and grids come from DrawCalculation
        /// directions with exponentially spaced samples instead of straight edges at depth 10, and
        /// the lens-shift test uses the four grid corners.
        /// </summary>
        private void SurfaceTickFisheye(float interval)
        {
            surfaceTickTime += Time.deltaTime;
            if (surfaceTickTime <= interval)
            {
                return;
            }

            if (editModeType == EditModeType.PREVIEW)//実機配置モードのみ
            {
                projector.enabled = m_data.AppearanceObject.dispProjectionArea && !data.Hide;
            }
            else
            {
                projector.enabled = !data.Hide;
            }

            foreach (var item in viewMsgRects)
            {
                item.gameObject.SetActive(false);
            }

            surfaceTickTime = 0;
            // Outside PREVIEW, or while hidden, only the fisheye lens-shift validity is refreshed.
            if (editModeType != EditModeType.PREVIEW || data.Hide)//実機配置以外で描画しない
            {
                triangleLensShiftObj.SetActive(false);
                triangleLineObj.SetActive(false);
                triangleMeshObj.SetActive(false);
                triangleObj.SetActive(false);

                if (projector.enabled)
                    SetIlluminance(m_data.AppearanceObject.illuminance);
                CalcLensShiftStateFisheye();

                return;
            }

            // Projector object's aspectRatio == 0. It needn't calculation.
            if (projectiveRatio == 0 || aspectRatio == 0 || float.IsNaN(projectiveRatio) || float.IsNaN(aspectRatio))
            {
                return;
            }
            ProjectorAppearanceObject surface = m_data.AppearanceObject;

            if (!surface.dispProjectionArea && !surface.dispLine && surface.mesh == 0 && !surface.dispTriangle && !surface.dispLensShiftArea)
            {
                triangleLensShiftObj.SetActive(false);
                triangleLineObj.SetActive(false);
                triangleMeshObj.SetActive(false);
                triangleObj.SetActive(false);
                return;
            }

            triangleVertices.Clear();
            triangleTriangles.Clear();
            triangleLineTriangles.Clear();
            triangleMeshVertices.Clear();
            triangleMeshTriangles.Clear();

            if (surface.dispLine || surface.mesh != 0 || surface.dispTriangle)
            {
                triangleVertices.Add(Vector3.zero);//始点

                // Each pass fills the i-th sample of all four border buffers at once.
                for (int i = 0; i < fisheyeDetectionCount; i++)
                {
                    // Remaps the even step n in 0..1 through an exponential S-curve. At n = 0.1
                    // the output is only about 0.006. Samples are therefore dense near both
                    // corners of an edge and sparse around its middle. The curve meets 0.5 at n =
                    // 0.5 from both sides, so the edge stays continuous.
                    float n = i / (fisheyeDetectionCount - 1f);

                    if (n < 0.5f)
                    {
                        n = 0.5f * (1 - Mathf.Exp(-k * n)) / denominator;
                    }
                    else
                    {
                        n = 1 - 0.5f * (1 - Mathf.Exp(-k * (1 - n))) / denominator;
                    }

                    // Scales 0..1 to the 0..99 grid range that DrawCalculation expects, matching
                    // CalcGridResolutionH/V = fisheyeDetectionCount = 100.
                    n *= 99;

                    // h = 0 and h = 99 give the two borders along v, and v = 0 and v = 99 give the
                    // two borders along h.
                    Vector3 p1 = DrawCalculation(calcDataFisheye, 0, n);
                    // Writing edges 4 and 3 in reverse turns the four borders into one loop: top
                    // left→right, right top→bottom, bottom right→left, left bottom→top.
                    // DrawAll3DLines and the fan depend on that order. The index uses
                    // detectionCount, which is only correct while it equals fisheyeDetectionCount
                    // (both 100).
                    sourceVertices4[(detectionCount - 1) - i] = p1;
                    p1 = DrawCalculation(calcDataFisheye, 99, n);
                    sourceVertices2[i] = p1;
                    p1 = DrawCalculation(calcDataFisheye, n, 0);
                    sourceVertices1[i] = p1;
                    p1 = DrawCalculation(calcDataFisheye, n, 99);
                    sourceVertices3[(detectionCount - 1) - i] = p1;
                }
            }

            if (surface.mesh != 0)
            {
                // meshCount is the number of lines per direction, borders included: 3 for mesh 1
                // and 11 otherwise.
                int meshCount = 11;
                if (surface.mesh == 1)
                {
                    meshCount = 3;
                }

                for (int i = 0; i < meshCount; i++)
                {
                    // Grid line positions in 0..99: three lines for mesh 1 (border, middle,
                    // border) and eleven for mesh 2.
                    float t = (float)i / (meshCount - 1);

                    t *= 99;
                    for (int j = 0; j < fisheyeDetectionCount; j++)
                    {
                        float n = j / (fisheyeDetectionCount - 1f);

                        if (n < 0.5f)
                        {
                            n = 0.5f * (1 - Mathf.Exp(-k * n)) / denominator;
                        }
                        else
                        {
                            n = 1 - 0.5f * (1 - Mathf.Exp(-k * (1 - n))) / denominator;
                        }

                        n *= 99;

                        // t is fixed and n varies, which gives a line of constant h.
                        Vector3 p1 = DrawCalculation(calcDataFisheye, t, n);
                        sourceVertices5[j] = p1;
                    }
                    // minDistance 0 starts every grid ray at the lens, so DistanceMin is not
                    // applied to fisheye grid lines.
                    DrawProjection3DTriangle(projector.transform, sourceVertices5, 0, triangleMeshVertices, null);
                    // Each line adds fisheyeDetectionCount vertices. The second family's indices
                    // are offset by meshCount lines.
                    Draw3DLines(projector.transform, triangleMeshVertices, triangleMeshTriangles, fisheyeDetectionCount * i, fisheyeDetectionCount * (i + 1));
                }
                for (int i = 0; i < meshCount; i++)
                {
                    float t = (float)i / (meshCount - 1);

                    t *= 99;
                    for (int j = 0; j < fisheyeDetectionCount; j++)
                    {
                        float n = j / (fisheyeDetectionCount - 1f);

                        if (n < 0.5f)
                        {
                            n = 0.5f * (1 - Mathf.Exp(-k * n)) / denominator;
                        }
                        else
                        {
                            n = 1 - 0.5f * (1 - Mathf.Exp(-k * (1 - n))) / denominator;
                        }

                        n *= 99;

                        // The second family swaps the roles: v is constant and h varies.
                        Vector3 p1 = DrawCalculation(calcDataFisheye, n, t);
                        sourceVertices6[j] = p1;
                    }
                    DrawProjection3DTriangle(projector.transform, sourceVertices6, 0, triangleMeshVertices, null);
                    Draw3DLines(projector.transform, triangleMeshVertices, triangleMeshTriangles, fisheyeDetectionCount * (i + meshCount), fisheyeDetectionCount * (i + meshCount + 1));
                }
            }
            if (surface.dispTriangle || surface.dispLine)
            {
                // Border samples are taken only for the fan or the outline. With a grid alone,
                // triangleVertices holds just the apex and DrawAll3DLines adds nothing.
                DrawProjection3DTriangle(projector.transform, sourceVertices1, 0, triangleVertices, triangleTriangles);
                DrawProjection3DTriangle(projector.transform, sourceVertices2, 0, triangleVertices, triangleTriangles);
                DrawProjection3DTriangle(projector.transform, sourceVertices3, 0, triangleVertices, triangleTriangles);
                DrawProjection3DTriangle(projector.transform, sourceVertices4, 0, triangleVertices, triangleTriangles);
            }
            if (surface.dispLine || surface.mesh != 0)
            {
                DrawAll3DLines(projector.transform, triangleVertices, triangleLineTriangles);
            }

            if (surface.dispLine)
            {
                // Fisheye edges hold fisheyeDetectionCount vertices from index 1, so 1, 100, 200
                // and 300 are the first vertex of edge 1 and the last vertex of edges 1–3. Because
                // the edges chain, these are the corners.
                triangleLineTriangles.Add(0);
                triangleLineTriangles.Add(1);
                triangleLineTriangles.Add(0);
                triangleLineTriangles.Add(fisheyeDetectionCount);
                triangleLineTriangles.Add(0);
                triangleLineTriangles.Add(fisheyeDetectionCount * 2);
                triangleLineTriangles.Add(0);
                triangleLineTriangles.Add(fisheyeDetectionCount * 3);
            }

            if (surface.dispLensShiftArea && localLensShiftVps != null && localLensShiftVps.Length > 1)
            {
                triangleLensShiftVertices.Clear();
                triangleLensShiftTriangles.Clear();
                lensShifts.Clear();
                // The unshifted, unscaled corner gives half the native extent, so doubling it
                // yields full width and height. The lens-shift fractions are scaled by these, and
                // originalW (±1) keeps them on the same depth as the frame directions.
                Vector3 p = DrawCalculation(calcDataFisheyeDefaultShiftAndAspect, 0, 0);
                float width = Mathf.Abs(p.x * 2.0f);
                float height = Mathf.Abs(p.y * 2.0f);
                float originalW = p.z;

                p = DrawCalculation(calcDataFisheye, 0, 0);
                Vector3 p3 = DrawCalculation(calcDataFisheye, 0, calcDataFisheye.CalcGridResolutionV - 1);
                Vector3 p2 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, 0);
                Vector3 p4 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, calcDataFisheye.CalcGridResolutionV - 1);

                stums.Clear();
                // Only containment matters here, so the corner order (0,0), (0,99), (99,0),
                // (99,99) does not have to form a ring.
                stums.Add(p);
                stums.Add(p3);
                stums.Add(p2);
                stums.Add(p4);

                for (int i = 0; i < localLensShiftVps.Length - 1; i++)
                {
                    // The limits are scaled by the unshifted native extent, while the frame
                    // corners carry the current shift and aspect, and the containment test
                    // compares the two.
                    Vector3 v1 = new Vector3(width * localLensShiftVps[i].x, height * localLensShiftVps[i].y, originalW);
                    Vector3 v2 = new Vector3(width * localLensShiftVps[i + 1].x, height * localLensShiftVps[i + 1].y, originalW);
                    lensShifts.Add(v1);

                    // Limit edges use the straight-edge sampler, which honours DistanceMin and
                    // emits detectionCount + 1 vertices per edge.
                    DrawProjection3DTriangle(projector.transform, v1, v2, (float)m_data.AdjustInfo.DistanceMin, triangleLensShiftVertices, null);
                    Draw3DLines(projector.transform, triangleLensShiftVertices, triangleLensShiftTriangles, (detectionCount + 1) * i, (detectionCount + 1) * (i + 1));
                    if (i == localLensShiftVps.Length - 2)
                    {
                        lensShifts.Add(v2);
                        Vector3 v3 = new Vector3(width * localLensShiftVps[localLensShiftVps.Length - 1].x, height * localLensShiftVps[localLensShiftVps.Length - 1].y, originalW);
                        Vector3 v4 = new Vector3(width * localLensShiftVps[0].x, height * localLensShiftVps[0].y, originalW);
                        DrawProjection3DTriangle(projector.transform, v3, v4, (float)m_data.AdjustInfo.DistanceMin, triangleLensShiftVertices, null);
                        Draw3DLines(projector.transform, triangleLensShiftVertices, triangleLensShiftTriangles, (detectionCount + 1) * (i + 1), (detectionCount + 1) * (i + 2));
                    }
                }
                if (IsPolygonInsidePolygon(lensShifts, stums))
                {
                    lensShiftMaterial.color = new Color(0, 1, 0, 0.98f);
                }
                else
                {
                    lensShiftMaterial.color = new Color(1, 0, 0, 0.98f);
                }
            }

            if (!surface.dispLensShiftArea && localLensShiftVps != null && localLensShiftVps.Length > 1)
            {
                lensShifts.Clear();
                stums.Clear();
                Vector3 p = DrawCalculation(calcDataFisheyeDefaultShiftAndAspect, 0, 0);
                float width = Mathf.Abs(p.x * 2.0f);
                float height = Mathf.Abs(p.y * 2.0f);
                float originalW = p.z;
                p = DrawCalculation(calcDataFisheye, 0, 0);
                Vector3 p3 = DrawCalculation(calcDataFisheye, 0, calcDataFisheye.CalcGridResolutionV - 1);
                Vector3 p2 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, 0);
                Vector3 p4 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, calcDataFisheye.CalcGridResolutionV - 1);

                stums.Add(p);
                stums.Add(p3);
                stums.Add(p2);
                stums.Add(p4);

                for (int i = 0; i < localLensShiftVps.Length - 1; i++)
                {
                    Vector3 v1 = new Vector3(width * localLensShiftVps[i].x, height * localLensShiftVps[i].y, originalW);
                    lensShifts.Add(v1);

                    if (i == localLensShiftVps.Length - 2)
                    {
                        Vector3 v2 = new Vector3(width * localLensShiftVps[i + 1].x, height * localLensShiftVps[i + 1].y, originalW);
                        lensShifts.Add(v2);
                    }
                }

                IsPolygonInsidePolygon(lensShifts, stums);
            }

            triangleObj.SetActive(surface.dispTriangle);
            if (surface.dispTriangle)
            {
                triangleMesh.SetVertices(triangleVertices);
                // Unlike the standard path, fan indices are uploaded on every rebuild here.
                triangleMesh.SetIndices(triangleTriangles, MeshTopology.Triangles, 0);
            }


            // For a fisheye the outline object follows dispLine alone.
            triangleLineObj.SetActive(surface.dispLine);
            if (surface.dispLine)
            {
                triangleLineMesh.SetVertices(triangleVertices);
                triangleLineMesh.SetIndices(triangleLineTriangles, MeshTopology.Lines, 0);
                triangleLineMesh.RecalculateBounds();
            }

            triangleMeshObj.SetActive(surface.mesh != 0);
            if (surface.mesh != 0)
            {
                if (isLensMeshCount != m_data.AppearanceObject.mesh)
                {
                    isLensMeshCount = m_data.AppearanceObject.mesh;
                    triangleMeshMesh.Clear();
                }

                triangleMeshMesh.SetVertices(triangleMeshVertices);
                triangleMeshMesh.SetIndices(triangleMeshTriangles, MeshTopology.Lines, 0);
                triangleMeshMesh.RecalculateBounds();
            }


            triangleLensShiftObj.SetActive(surface.dispLensShiftArea && localLensShiftVps != null && localLensShiftVps.Length > 1);

            if (surface.dispLensShiftArea && localLensShiftVps != null && localLensShiftVps.Length > 1)
            {
                triangleLensShiftMesh.SetVertices(triangleLensShiftVertices);
                triangleLensShiftMesh.SetIndices(triangleLensShiftTriangles, MeshTopology.Lines, 0);
                triangleLensShiftMesh.RecalculateBounds();
            }

            if (surface.mesh != 0 && surface.viewType != 0)
            {
                GetMeshViewMsgFisheye((float)m_data.AdjustInfo.DistanceMin);
                Ray ray = new Ray();
                RaycastHit hit;
                var rayCamera = m_editor.GetWindow(RuntimeWindowType.Scene).Camera;

                for (int i = 0; i < meshViewMsgs.Count; i++)
                {
                    if (i >= viewMsgTexts.Count)
                    {
                        var newview = CameraEntityWidget.Instance.CreateViewInfo();
                        viewMsgTexts.Add(newview.GetComponentInChildren<TextMeshProUGUI>());
                        viewMsgRects.Add(newview);
                        newview.gameObject.SetActive(false);
                    }
                    var startPoint = projector.transform.TransformPoint(meshViewMsgs[i][0]);
                    var nor = projector.transform.TransformDirection(meshViewMsgs[i][0]);
                    ray.origin = rayCamera.transform.position;
                    ray.direction = (startPoint - rayCamera.transform.position).normalized;
                    if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                    {
                        if (hit.point == startPoint)
                        {
                            if (180f - Vector3.Angle(rayCamera.transform.forward, meshViewMsgs[i][1]) < 90)
                            {
                                viewMsgRects[i].gameObject.SetActive(true);
                                switch (m_data.AppearanceObject.viewType)
                                {
                                    case 1:
                                        Vector3 p = meshViewMsgs[i][0];
                                        viewMsgTexts[i].text = string.Format("({0},{1},{2})", p.x.ToString("f2"), p.y.ToString("f2"), p.z.ToString("f2"));
                                        viewMsgRects[i].sizeDelta = new Vector2(100, 20);
                                        break;
                                    case 2:
                                        Vector3 hitP = meshViewMsgs[i][0];
                                        {
                                            PanelSize panelSize = calcDataFisheye.PanelSize;
                                            CalcData calcData = calcDataFisheye;

                                            // LumenCenter is used when it is set; otherwise the
                                            // lens falls back to Lumen.
                                            double lumenCenter = m_data.ProjectorAndLensTypeObject.LumenCenter > 0 ? m_data.ProjectorAndLensTypeObject.LumenCenter : m_data.ProjectorAndLensTypeObject.Lumen;
                                            lumenCenter *= ConvertLensTransmittance();

                                            float originX = this.gameObject.transform.position.x;
                                            float originY = this.gameObject.transform.position.y;
                                            float originZ = this.gameObject.transform.position.z;

                                            // 射影面の幅
                                            float w = panelSize.Width;
                                            // 射影面の高さ
                                            float h = panelSize.Height;

                                            double beta = Math.PI / 2.0f;
                                            double y = h / 2.0f / calcData.f;
                                            double thetaAngle = y / Math.PI * 180.0f;
                                            double a = Math.Pow(10.0d, -8);
                                            double b = Math.Pow(10.0d, -7);
                                            double c = Math.Pow(10.0d, -5);
                                            double S = 10.0f / (10.0f + (-1.0f * a * thetaAngle * thetaAngle * thetaAngle - 3 * b * thetaAngle * thetaAngle - 1.73f * c * thetaAngle + 0.02342f));
                                            double ft_L = lumenCenter / ((200 * Math.PI) * (Math.Sin(beta) - Math.Sin(beta - y)) / ((h / 2.0f * (h / 2.0f) * Math.PI) / (w * h))) * S * S;

                                            float x1_mm = hitP.x * 1000.0f;
                                            float y1_mm = hitP.y * 1000.0f;
                                            float z1_mm = hitP.z * 1000.0f;

                                            double dis = Math.Sqrt((double)((x1_mm - originX) * (x1_mm - originX) + (y1_mm - originY) * (y1_mm - originY) + (z1_mm - originZ) * (z1_mm - originZ)));

                                            // Inverse-square falloff of ft_L with dis, then
                                            // divided by the illuminance percentage as on the
                                            // standard path.
                                            float lux = (float)((ft_L * 100000000) / (dis * dis) / (m_data.AppearanceObject.illuminance / 100.0f));
                                            lux = lux * 1.0f;
                                            viewMsgTexts[i].text = string.Format("{0}lx", lux.ToString("f2"));
                                            viewMsgRects[i].sizeDelta = new Vector2(50, 20);
                                        }
                                        break;
                                    case 3:
                                        float posError = 180f - Vector3.Angle(meshViewMsgs[i][1], meshViewMsgs[i][2]);
                                        viewMsgTexts[i].text = string.Format("{0}°", posError.ToString("f2"));
                                        viewMsgRects[i].sizeDelta = new Vector2(50, 20);
                                        break;
                                    case 4:
                                        if (m_data.ProjectorInfo.ResolutionWidth > 0 &&
                                            m_data.ProjectorInfo.ResolutionHeight > 0)
                                        {
                                            // 中心画素を計算して1画素のサイズに
                                            PanelSize panelSize = calcDataFisheye.PanelSize;
                                            CalcData calcData = calcDataFisheye;

                                            // 射影面の幅
                                            float w = panelSize.Width;

                                            // y is half the panel width over the focal length. The
                                            // pixel size scales that with the distance from the
                                            // lens and divides by the horizontal resolution.
                                            float y = w * 0.5f / calcData.f;
                                            float distance = (calcData.D / 1000 + Vector3.Distance(meshViewMsgs[i][0], Vector3.zero)) * 2 * y;
                                            distance = (float)(distance * 1000 / m_data.ProjectorInfo.ResolutionWidth);
                                            viewMsgTexts[i].text = string.Format("{0}mm", distance.ToString("f2"));
                                            viewMsgRects[i].sizeDelta = new Vector2(50, 20);
                                        }
                                        break;
                                }

                                viewMsgRects[i].transform.position = RectTransformUtility.WorldToScreenPoint(rayCamera, startPoint);

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Casts one ray per label point and records where it lands. It reads stum, so it must run
        /// after SurfaceTick has filled the frame for this tick.
        /// </summary>
        private void GetMeshViewMsg(float minDistance)
        {
            if (m_data.AppearanceObject.mesh == 0)
            {
                return;
            }

            meshViewMsgs.Clear();
            // This plane faces back towards the projector at DistanceMin. Label rays start on it,
            // as the outline rays do.
            Plane plane = new Plane(projector.transform.TransformDirection(Vector3.back), projector.transform.TransformPoint(new Vector3(0, 0, minDistance)));
            float distance = 0;
            int count = 0;
            Ray ray = new Ray();

            // mesh 1 samples 3 × 3 points and mesh 2 samples 11 × 11, stepping from corner 0
            // towards corner 2. Each entry is {local hit point, surface normal, ray direction}. A
            // miss stores the 1000-unit point with normal back.
            if (m_data.AppearanceObject.mesh == 1)
            {
                count = 2;
            }
            else if (m_data.AppearanceObject.mesh == 2)
            {
                count = 10;
            }


            // The diagonal from corner 0 to corner 2 is split into count steps, with i moving x
            // and j moving y. Example: corners (−1.875, 1.406) and (1.875, −1.406) with count 2
            // put x at −1.875, 0 and 1.875.
            Vector3 moveDistance = (stum[2] - stum[0]) / count;
            RaycastHit hit;
            for (int i = 0; i <= count; i++)
            {
                for (int j = 0; j <= count; j++)
                {
                    // Entries are ordered x-outer, y-inner, and label widget i follows the same
                    // order.
                    ray.direction = projector.transform.TransformVector(new Vector3(stum[0].x + moveDistance.x * i, stum[0].y + moveDistance.y * j, stum[0].z));
                    ray.origin = projector.transform.position;
                    if (minDistance > 0 && plane.Raycast(ray, out distance))
                    {
                        ray.origin = ray.GetPoint(distance);
                    }

                    if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                    {
                        meshViewMsgs.Add(new Vector3[]{
                            projector.transform.InverseTransformPoint(hit.point),
                            hit.normal,ray.direction
                        });
                    }
                    else
                    {
                        // A miss still adds an entry, so meshViewMsgs always holds (count + 1)²
                        // entries and the label indices stay stable.
                        meshViewMsgs.Add(new Vector3[]{
                            projector.transform.InverseTransformPoint(ray.GetPoint(1000)),
                            Vector3.back,ray.direction
                        });
                    }

                }
            }
        }

        private void GetMeshViewMsgFisheye(float minDistance)
        {
            if (m_data.AppearanceObject.mesh == 0)
            {
                return;
            }

            meshViewMsgs.Clear();
            Plane plane = new Plane(projector.transform.TransformDirection(Vector3.back), projector.transform.TransformPoint(new Vector3(0, 0, minDistance)));
            float distance = 0;
            int count = 0;
            Ray ray = new Ray();

            // Fisheye uses the count directly as points per axis, spread over grid coordinates
            // 0..99. mesh 1 gives t = 0, 49.5, 99.
            if (m_data.AppearanceObject.mesh == 1)
            {
                count = 3;
            }
            else if (m_data.AppearanceObject.mesh == 2)
            {
                count = 11;
            }

            RaycastHit hit;
            for (int i = 0; i < count; i++)
            {
                float tempX = (float)i / (count - 1) * 99;
                for (int j = 0; j < count; j++)
                {
                    float tempY = (float)j / (count - 1) * 99;

                    // Direction from the fisheye model at the current shift, through the same
                    // positions the fisheye grid lines pass.
                    Vector3 p1 = DrawCalculation(calcDataFisheye, tempX, tempY);
                    ray.direction = projector.transform.TransformVector(p1);
                    ray.origin = projector.transform.position;
                    if (minDistance > 0 && plane.Raycast(ray, out distance))
                    {
                        ray.origin = ray.GetPoint(distance);
                    }

                    if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                    {
                        meshViewMsgs.Add(new Vector3[]{
                            projector.transform.InverseTransformPoint(hit.point),
                            hit.normal,ray.direction
                        });
                    }
                    else
                    {
                        // Misses are recorded as well, giving count² entries: 9 or 121.
                        meshViewMsgs.Add(new Vector3[]{
                            projector.transform.InverseTransformPoint(ray.GetPoint(1000)),
                            Vector3.back,ray.direction
                        });
                    }

                }
            }
        }
        /// <summary>
        /// Samples the straight segment p1→p2 with detectionCount + 1 rays from the lens and
        /// appends each landing point in projector-local space. When triangles is not null it also
        /// appends fan triangles.
        /// </summary>
        private void DrawProjection3DTriangle(Transform transform, Vector3 p1, Vector3 p2, float minDistance, List<Vector3> vertices, List<int> triangles)
        {
            float s = 0.0f;
            float distance = 0;
            int startcount = 0;
            // Captured before any vertex is added, so the triangle indices continue from the
            // vertices already in the list. Index 0 is always the apex that the caller pushes
            // first.
            int pointCount = vertices.Count - 1;

            Vector3 dir = p2 - p1;
            Vector3 position = Vector3.zero;

            // The plane faces back towards the projector at DistanceMin along its axis. It is
            // rebuilt on each call from the current transform.
            Plane plane = new Plane(transform.TransformDirection(Vector3.back), transform.TransformPoint(new Vector3(0, 0, minDistance)));

            Ray ray = new Ray();
            while (s < 1)
            {
                // s goes 0, 1/detectionCount, … up to 1, and the clamp below makes the last sample
                // land exactly on p2. Each call therefore adds detectionCount + 1 vertices (101
                // with detectionCount = 100). Every per-line index offset of (detectionCount + 1)
                // elsewhere relies on this count.
                s = (float)startcount / detectionCount;
                s = (s > 1) ? 1 : s;//大きすぎる補正
                position = p1 + dir * s;
                ray.direction = transform.TransformVector(position);
                ray.origin = transform.position;
                // When a minimum distance is set, the ray starts where it crosses the plane at
                // that depth. Surfaces closer to the lens than DistanceMin are skipped.
                if (minDistance > 0 && plane.Raycast(ray, out distance))
                {
                    ray.origin = ray.GetPoint(distance);
                }
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                {
                    position = transform.InverseTransformPoint(hit.point);
                }
                else
                {
                    // A miss is placed at 1000 units, the same length as the raycast, so every
                    // sample still yields a vertex and the index layout stays fixed.
                    position = transform.InverseTransformPoint(ray.GetPoint(1000));
                }
                vertices.Add(position);
                if (triangles != null)
                {
                    // Fan triangles share vertex 0 (the lens) with two consecutive samples, which
                    // fills the throw volume for dispTriangle.
                    triangles.Add(0);
                    // pointCount + startcount is the vertex before this sample: the apex, or the
                    // previous edge's last sample when startcount is 0. This keeps the fan closed
                    // across corners.
                    triangles.Add(pointCount + startcount);
                    triangles.Add(pointCount + startcount + 1);
                }
                startcount++;
            }
        }

        /// <summary>
        /// Fisheye variant: the caller supplies the edge directions ready-made. Callers pass
        /// minDistance 0, so the ray always starts at the lens.
        /// </summary>
        private void DrawProjection3DTriangle(Transform transform, Vector3[] sourceVertices, float minDistance, List<Vector3> vertices, List<int> triangles)
        {
            Plane plane = new Plane(transform.TransformDirection(Vector3.back), transform.TransformPoint(new Vector3(0, 0, minDistance)));
            int startcount = 0;
            int pointCount = vertices.Count - 1;

            Vector3 position = Vector3.zero;
            Ray ray = new Ray();
            RaycastHit hit;

            float distance = 0;

            // Emits exactly sourceVertices.Length vertices, which is 100 for every buffer passed
            // here.
            for (int i = 0; i < sourceVertices.Length; i++)
            {
                ray.direction = transform.TransformVector(sourceVertices[i]);
                ray.origin = transform.position;
                if (minDistance > 0 && plane.Raycast(ray, out distance))
                {
                    ray.origin = ray.GetPoint(distance);
                }
                if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                {
                    position = transform.InverseTransformPoint(hit.point);
                }
                else
                {
                    position = transform.InverseTransformPoint(ray.GetPoint(1000));
                }
                vertices.Add(position);
                if (triangles != null)
                {
                    triangles.Add(0);
                    triangles.Add(pointCount + startcount);
                    triangles.Add(pointCount + startcount + 1);
                }
                startcount++;
            }
        }

        private void DrawAll3DLines(Transform transform, List<Vector3> points, List<int> triangles)
        {
            // Links every consecutive vertex from index 1 onward (index 0 is the apex), so the
            // chained edges draw as one outline polyline.
            for (int i = 1; i < points.Count - 1; i++)
            {
                triangles.Add(i);
                triangles.Add(i + 1);
            }
        }

        private void Draw3DLines(Transform transform, List<Vector3> points, List<int> triangles, int startIndex, int count)
        {
            // count is an exclusive end index, not a length. Pairs (i, i+1) are emitted for i from
            // startIndex to count−2, so a line never joins the next line's first vertex.
            for (int i = startIndex; i < count - 1; i++)
            {
                triangles.Add(i);
                triangles.Add(i + 1);
            }
        }

        private void Draw3DLine(Transform transform, Vector3 p1, Vector3 p2, float minDistance, List<Vector3> vertices, List<int> triangles)
        {
            float devide = 50;
            float s = 0.0f;
            float distance = 0;
            int startcount = 0;
            int pointCount = vertices.Count - 1;

            Vector3 dir = p2 - p1;
            Vector3 position = Vector3.zero;

            Plane plane = new Plane(transform.TransformDirection(Vector3.back), transform.TransformPoint(new Vector3(0, 0, minDistance)));

            Ray ray = new Ray();
            ray.origin = transform.TransformPoint(Vector3.zero);
            while (s < 1)
            {
                s = startcount / devide;
                s = (s > 1) ? 1 : s;//大きすぎる補正
                position = p1 + dir * s;
                ray.direction = transform.TransformVector(position);
                if (minDistance > 0 && plane.Raycast(ray, out distance))
                {
                    ray.origin = ray.GetPoint(distance);
                }
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                {
                    position = transform.InverseTransformPoint(hit.point);
                }
                else
                {
                    position = transform.InverseTransformPoint(ray.GetPoint(1000));
                }
                vertices.Add(position);

                triangles.Add(0);
                triangles.Add(pointCount + startcount);
                triangles.Add(pointCount + startcount + 1);
                startcount++;
            }
        }

        private void updateViewInfo()
        {
            Dictionary<int, RectTransform> dictionary = null;

            if (editModeType != EditModeType.PREVIEW)//実機配置非表示
            {
                foreach (var item in dictionary)
                {
                    item.Value.gameObject.SetActive(false);
                }
                return;
            }

            if (m_data.AppearanceObject.viewType == 0 || m_data.AppearanceObject.mesh == 0 || meshInfo.Item4 == null)//配置してない
            {
                foreach (var item in dictionary)
                {
                    item.Value.gameObject.SetActive(false);
                }
                return;
            }

            foreach (var item in dictionary)
            {
                if (item.Key > meshInfo.Item4.Count - 1)
                {
                    item.Value.gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < meshInfo.Item4.Count; i++)
            {
                if (meshInfo.Item4[i].collider == null)
                {
                    dictionary[i].gameObject.SetActive(false);
                    continue;
                }
                var rayCamera = m_editor.GetWindow(RuntimeWindowType.Scene).Camera;
                ray.origin = rayCamera.transform.position;
                ray.direction = (meshInfo.Item4[i].point - rayCamera.transform.position).normalized;
                if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                {
                    if (hit.point == meshInfo.Item4[i].point)
                    {
                        if (180f - Vector3.Angle(rayCamera.transform.forward, meshInfo.Item4[i].normal) < 90)
                        {
                            dictionary[i].gameObject.SetActive(true);
                            var tmp = dictionary[i].GetComponentInChildren<TextMeshProUGUI>();
                            switch (m_data.AppearanceObject.viewType)
                            {
                                case 1:
                                    Vector3 p = projector.transform.InverseTransformPoint(meshInfo.Item4[i].point);
                                    tmp.text = string.Format("({0},{1},{2})", p.x.ToString("f2"), p.y.ToString("f2"), p.z.ToString("f2"));
                                    dictionary[i].sizeDelta = new Vector2(100, 20);
                                    break;
                                case 2:
                                    Vector3 hitP = projector.transform.InverseTransformPoint(meshInfo.Item4[i].point);
                                    {
                                        double a = 0;
                                        double b = 0;
                                        double c = 1;

                                        double x = hitP.x;
                                        double y = hitP.y;
                                        double z = hitP.z;

                                        double d = 0;
                                        double e = 0;
                                        double f = 0;

                                        double LensUseRate = m_data.ProjectorAndLensTypeObject.Brightness1;

                                        double projectiveRatio = this.projectiveRatio;
                                        double aspectRatio = projectiveRatio * AspectRatio;

                                        double distance = (Math.Abs((a * d + b * e + c * f) - (a * x + b * y + c * z)) / Math.Sqrt(Math.Pow(a, 2) + Math.Pow(b, 2) + Math.Pow(c, 2)));
                                        double area = (Math.Pow(distance, 2) / (aspectRatio * projectiveRatio));
                                        double lux = (LensUseRate / area);
                                        tmp.text = string.Format("{0}lx", lux.ToString("f2"));
                                        dictionary[i].sizeDelta = new Vector2(50, 20);
                                    }
                                    break;
                                case 3:
                                    float posError = 180f - Vector3.Angle(meshInfo.Item4[i].normal, meshInfo.Item5[i].direction);
                                    tmp.text = string.Format("{0}°", posError.ToString("f2"));
                                    dictionary[i].sizeDelta = new Vector2(50, 20);
                                    break;
                            }

                            dictionary[i].transform.position = RectTransformUtility.WorldToScreenPoint(m_editor.GetWindow(RuntimeWindowType.Scene).Camera, meshInfo.Item4[i].point);
                        }
                        else
                        {
                            dictionary[i].gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        dictionary[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        private (
            List<Vector3> triangleMeshVertices, List<int> triangleMeshTriangles,
             List<int> triangleTriangles, List<RaycastHit> raycastHits, List<Ray> rays,
             List<Vector3> viewVertices, bool validLensShiftState, (double verticalHalfAngle, float distance)) GetViewMeshInfo(Transform origin, float throwRatio, float aspect, int meshRowCount = 1, int meshColumnCount = 1)
        {
            var distance = GetMaxDistance(origin, throwRatio, aspect);

            var fx = 0f;
            var fy = 0f;

            var layeraspect = (float)m_data.ProjectorAndLensTypeObject.defaultAspect.x / m_data.ProjectorAndLensTypeObject.defaultAspect.y;
            var itempheight = distance / throwRatio;
            var itempwidth = itempheight / layeraspect;

            if (aspectRatio < layeraspect)
            {
                fy = distance / throwRatio / layeraspect;
                fx = fy * aspect;
            }
            else
            {
                fx = distance / throwRatio;
                fy = fx / aspect;
            }
            List<Vector2> viewRangeVertices = new List<Vector2>
            {
                new Vector2( -fx / 2f - translationX * fx, fy / 2f - translationY * fy),
                new Vector2( fx / 2f - translationX * fx,  fy / 2f - translationY * fy),
                new Vector2( fx / 2f - translationX * fx, -fy / 2f - translationY * fy),
                new Vector2( -fx / 2f - translationX * fx,-fy / 2f - translationY *fy)
            };

            (List<Vector3> viewInfo, List<Vector2> originalInfos) = GetLensTypeMeshInfo(origin, itempheight, itempwidth, distance);
            var fullAngle = Mathf.Atan(Mathf.Sqrt(2 * (Mathf.Pow(fx / 2f, 2) + Mathf.Pow(fy / 2f, 2))) / distance) * Mathf.Rad2Deg;
            (var triangleMeshVertices, var triangleMeshTriangles, var triangleTriangles, var raycastHits, var rays) = Appearance.GetViewMeshInfo(origin, fx, fy, distance, translationX, translationY, meshRowCount, meshColumnCount, (float)m_data.AdjustInfo.DistanceMin);

            bool validLensShiftState = IsPolygonInsidePolygon(originalInfos, viewRangeVertices);

            return (triangleMeshVertices, triangleMeshTriangles, triangleTriangles,
                raycastHits, rays, viewInfo, validLensShiftState, (fullAngle, distance));
        }

        /// <summary>
        /// 投影画面に面していない平面がないかどうかチェック + 最大投影画面を求める
        /// </summary>
        /// <param name="throwRatio"></param>
        /// <param name="aspect"></param>
        /// <returns></returns>
        private float GetMaxDistance(Transform origin, float throwRatio, float aspect)
        {
            List<Vector3> origins = new List<Vector3>();
            var maxDistance = 1f;

            var itempheight = (float)(1 / throwRatio);
            var itempwidth = (float)(itempheight / aspect);

            Vector3 rayposition;
            // Samples a 5 × 5 grid of directions across the image at unit depth. The depth along
            // forward of each hit raises the maximum.
            for (float i = -itempheight / 2f; i <= itempheight / 2f; i += itempheight / 4f)
            {
                for (float j = -itempwidth / 2f; j <= itempwidth / 2f; j += itempwidth / 4f)
                {
                    ray.origin = origin.position;
                    rayposition.x = i; rayposition.y = j; rayposition.z = 1;
                    ray.direction = origin.TransformVector(rayposition);
                    if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                    {
                        rayposition = origin.InverseTransformPoint(hit.point);
                        var virtualNormal = origin.forward;
                        var p1 = Vector3.zero;
                        var targetVec = rayposition - p1;
                        var distance = Mathf.Abs(Vector3.Dot(virtualNormal, targetVec));
                        maxDistance = Mathf.Max(maxDistance, distance);
                    }
                }
            }
            // 1 means nothing beyond depth 1 was hit. Otherwise 10 units are added as a margin.
            if (maxDistance == 1)
            {
                return 1;
            }
            return maxDistance + 10;
        }

        private (List<Vector3> viewInfo, List<Vector2> originalInfos) GetLensTypeMeshInfo(Transform origin, float imageWidth, float imageHeight, float maxDistance)
        {
            List<Vector3> viewInfo = new List<Vector3>();
            List<Vector2> originalInfos = new List<Vector2>();
            var originalPoint = Vector2.zero;
            var originalPoint2 = Vector2.zero;
            var lens = m_data.ProjectorAndLensTypeObject;
            if (lens.LensShiftVp != null && lens.LensShiftVp.Length > 1)
            {
                float halfImageWidth = imageWidth / 2f;
                float halfImageHeight = imageHeight / 2;
                for (int i = 0; i < lens.LensShiftVp.Length; i++)
                {
                    int previous = i, next = i + 1;

                    if (i == lens.LensShiftVp.Length - 1)
                    {
                        previous = i;
                        next = 0;
                    }

                    var x1 = lens.LensShiftVp[previous].x;
                    // sign(x)·((|x| − 0.5)·w + w/2) reduces to x·w. Example: x = 0.7, w = 2 →
                    // (0.2·2 + 1) = 1.4.
                    x1 = Mathf.Sign(x1) * ((Mathf.Abs(x1) - 0.5f) * imageWidth + halfImageWidth);
                    var y1 = lens.LensShiftVp[previous].y;
                    y1 = Mathf.Sign(y1) * ((Mathf.Abs(y1) - 0.5f) * imageHeight + halfImageHeight);
                    var x2 = lens.LensShiftVp[next].x;
                    x2 = Mathf.Sign(x2) * ((Mathf.Abs(x2) - 0.5f) * imageWidth + halfImageWidth);
                    var y2 = lens.LensShiftVp[next].y;
                    y2 = Mathf.Sign(y2) * ((Mathf.Abs(y2) - 0.5f) * imageHeight + halfImageHeight);


                    originalPoint = new Vector2(x1, y1);
                    originalPoint2 = new Vector2(x2, y2);

                    originalInfos.Add(originalPoint);
                    float distance = Vector2.Distance(originalPoint, originalPoint2);

                    Vector2 direction = (originalPoint2 - originalPoint).normalized;

                    // 为了在线上分割成多个点，我们需要循环来创建这些点
                    for (int j = 0; Vector3.Distance(originalPoint, (originalPoint + direction * 0.1f * j)) < distance; j++)
                    {
                        // 计算当前点的位置
                        Vector2 currentPoint = (originalPoint + direction * 0.1f * j);
                        ray.origin = origin.position;
                        Vector3 rayPosition;
                        rayPosition.x = currentPoint.x; rayPosition.y = currentPoint.y; rayPosition.z = maxDistance;
                        ray.direction = origin.TransformVector(rayPosition);
                        if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                        {
                            rayPosition = origin.InverseTransformPoint(hit.point);
                        }
                        viewInfo.Add(rayPosition);
                    }
                    ray.origin = origin.position;
                    Vector3 originPos;
                    originPos.x = originalPoint2.x; originPos.y = originalPoint2.y; originPos.z = maxDistance;
                    ray.direction = origin.TransformVector(originPos);
                    if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                    {
                        originPos = origin.InverseTransformPoint(hit.point);
                    }
                    viewInfo.Add(originPos);
                }
            }

            return (viewInfo, originalInfos);
        }


        /// <summary>
        /// Fills the reused 64 × 64 area texture with a single colour. SetPixel converts the colour
        /// for either byte order.
        /// </summary>
        private void GetProjectorAreaTextureByColor(Color color)
        {
            if (!projectorAreaTexture)
            {
                if (deviceType == GraphicsDeviceType.Direct3D11)
                    projectorAreaTexture = new Texture2D(64, 64, TextureFormat.BGRA32, false);
                else
                    projectorAreaTexture = new Texture2D(64, 64, TextureFormat.RGBA32, false);
            }
            for (int i = 0; i < 64; i++)
            {
                for (int j = 0; j < 64; j++)
                {
                    projectorAreaTexture.SetPixel(i, j, color);
                }
            }
            // Apply uploads the pixels, but the cookie changes only when a caller blits from this
            // texture.
            projectorAreaTexture.Apply();
        }

        public override void EditModeChange(EditModeType editMode)
        {
            // Repeats CreateProjector's per-mode light setup, then re-applies the colours, which
            // also re-bakes the cookie in PREVIEW.
            base.EditModeChange(editMode);
            if (projector != null)
            {
                switch (editMode)
                {
                    case EditModeType.PREVIEW:
                        projector.intensity = 15;
                        projector.enabled = m_data.AppearanceObject.dispProjectionArea && !data.Hide;
                        break;
                    case EditModeType.Edit:
                        SetIlluminance(m_data.AppearanceObject.illuminance);
                        projector.enabled = !data.Hide;
                        break;
                    default:
                        projector.enabled = !data.Hide;
                        break;
                }
                AppearanceProjectorModelColor();
            }


        }

        /// <summary>
        /// Returns whether every point of B lies inside or on A. As a side effect it stores
        /// validLensShiftState and notifies the UI only when that state changes. An empty B counts
        /// as inside.
        /// </summary>
        private bool IsPolygonInsidePolygon(List<Vector2> A, List<Vector2> B)
        {
            // Stops at the first outside point. An empty A fails every point, because the crossing
            // loop never runs and IsPointInPolygon returns false.
            bool inside = true;
            for (int i = 0; i < B.Count; i++)
            {
                if (!IsPointInPolygon(A, B[i], true))
                {
                    inside = false;
                    break;
                }
            }

            validLensShiftState = inside;

            if (prevValidLensShiftState != validLensShiftState)
            {
                // The UI is told only about transitions, not about every rebuild.
                SendToUIMessageLensShiftState(validLensShiftState);
                prevValidLensShiftState = validLensShiftState;
            }

            return inside;
        }

        /// <summary>
        /// Even–odd test with a boundary check. Example: square (0,0)–(2,2) and point (1,1): only
        /// the right edge's crossing at x = 2 lies to the right, so there is one toggle and the
        /// point is inside.
        /// </summary>
        private bool IsPointInPolygon(List<Vector2> polygon, Vector2 point, bool includeBoundary)
        {
            int vertexCount = polygon.Count;
            bool inside = false;

            for (int i = 0; i < vertexCount; i++)
            {
                Vector2 v1 = polygon[i];
                // The modulo closes the polygon, so the last vertex need not repeat the first.
                Vector2 v2 = polygon[(i + 1) % vertexCount];

                // Boundary points are tested first, so points lying exactly on an edge are not
                // left to the crossing count.
                if (IsPointOnLineSegment(v1, v2, point))
                {
                    return includeBoundary;
                }

                // Even–odd ray cast. The division is safe because the endpoint y values differ
                // whenever this branch runs.
                if ((v1.y > point.y) != (v2.y > point.y))
                {
                    float xIntersection = (v2.x - v1.x) * (point.y - v1.y) / (v2.y - v1.y) + v1.x;

                    if (point.x < xIntersection)
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }

        /// <summary>
        /// Example with the segment (0,0)–(2,0): point (1,0) gives cross 0 and dot −1, so it is on
        /// the segment; point (3,0) gives dot 3, so it is off.
        /// </summary>
        private bool IsPointOnLineSegment(Vector2 v1, Vector2 v2, Vector2 point, float epsilon = 0.0001f)
        {
            // A cross product within epsilon means collinear. The dot product of the vectors to
            // both ends is at most epsilon only between the endpoints. epsilon is absolute, so its
            // tolerance depends on the coordinate scale.
            if (Mathf.Abs((point.y - v1.y) * (v2.x - v1.x) - (point.x - v1.x) * (v2.y - v1.y)) > epsilon)
            {
                return false;
            }
            if (((point.x - v1.x) * (point.x - v2.x) + (point.y - v1.y) * (point.y - v2.y)) > epsilon)
            {
                return false;
            }
            return true;
        }

        public void SetLensRotation(int LensRotate)
        {
            // Stores the rotation and reloads the model file with its suffix and orientation.
            m_data.AdjustInfo.LensRotate = LensRotate;
            LoadProjectorModel();
        }

        private void AppearanceProjectorModelColor()
        {
            // Nothing happens before a model is loaded, including the area-texture fill that
            // PREVIEW bakes from.
            if (projectorModel != null)
            {
                Renderer[] rList;
                var r0 = projectorModel.GetComponentsInChildren<MeshRenderer>();
                rList = r0;
                if (rList != null && rList.Length > 0)
                {
                    Color backGroundColor = Color.black;
                    // The stored colour is 0..255 per channel. The projection fill uses half of it
                    // with alpha 0.82.
                    backGroundColor = new Color(Mathf.Clamp01(m_data.AppearanceObject.color.r / 255.0f), Mathf.Clamp01(m_data.AppearanceObject.color.g / 255.0f),
                        Mathf.Clamp01(m_data.AppearanceObject.color.b / 255.0f), Mathf.Clamp01(m_data.AppearanceObject.color.a / 255.0f));
                    foreach (var r in rList)
                    {
                        // Renderers on the overlay layer keep their own colours.
                        if (r.gameObject.layer != LayerMask.NameToLayer("IIASurfaceLayer"))
                        {
                            // Reading r.material creates a per-renderer material instance, so each
                            // part is coloured separately.
                            r.material.color = backGroundColor;
                        }
                    }

                    this.GetProjectorAreaTextureByColor(backGroundColor);

                    // Outline and grid share this material, so both take the full colour.
                    this.triangleLineMaterial.color = backGroundColor;

                    // Example: colour (200, 100, 0, 255) becomes (0.78, 0.39, 0, 1) for the
                    // outline and the area texture, and (0.39, 0.20, 0, 0.82) for the fan.
                    backGroundColor = backGroundColor * 0.5f;
                    backGroundColor.a = 0.82f;

                    this.triangleMaterial.color = backGroundColor;

                    // In PREVIEW the cookie shows this colour, so it is re-baked right away.
                    if (editModeType == EditModeType.PREVIEW)
                    {
                        Graphics.Blit(projectorAreaTexture, cookie, shader);
                    }
                }
            }
        }

        private void LoadProjectorModel()
        {
            // The model file is chosen from the model name, the lens name and LensRotate.
            string modelName = m_data.ProjectorInfo.ModelName;
            string lensType = m_data.ProjectorInfo.LensName;
            string rotio = "";
            Vector3 modelPosition = Vector3.zero;

            // Values 0, 1 and anything unknown share the unsuffixed file and a 180° turn about y.
            switch (m_data.AdjustInfo.LensRotate)
            {
                case 0:
                    rotio = "";
                    modelPosition = new Vector3(0, 180, 0);
                    break;
                case 1:
                    rotio = "";
                    modelPosition = new Vector3(0, 180, 0);
                    break;
                case 2:
                    rotio = "-Right";
                    modelPosition = new Vector3(0, 0, 0);
                    break;
                case 3:
                    rotio = "-Top";
                    modelPosition = new Vector3(90, -180, -90);
                    break;
                case 4:
                    rotio = "-Bottom";
                    modelPosition = new Vector3(-90, 180, 90);
                    break;
                default:
                    rotio = "";
                    modelPosition = new Vector3(0, 180, 0);
                    break;
            }

            string projectorModelPath = "";
            // The folder lies one level above Application.dataPath, under
            // ProjectorModel\ProjectorDXF.
            projectorModelPath = System.IO.Path.Combine(System.IO.Path.Combine(Application.dataPath, "../"), "ProjectorModel\\ProjectorDXF");

            // File name is "<model>_<lens><suffix>.bytes"; the suffix comes from LensRotate (none,
            // -Right, -Top or -Bottom).
            string projectorBytes = modelName + "_" + lensType + rotio + ".bytes";

            projectorModelPath = System.IO.Path.Combine(projectorModelPath, projectorBytes);

            MeshLoadService meshLoadService = new MeshLoadService();
            MLInfo mlInfo = meshLoadService.LoadFile(projectorModelPath, "");
            if (mlInfo != null && projectorModel)
            {
                if (projector)
                {
                    // The light is detached first so that destroying the old model does not
                    // destroy it too.
                    projector.gameObject.transform.parent = null;
                }
                GameObject.DestroyImmediate(projectorModel, true);
            }

            // The load result becomes the new model under _model. The light then moves under it,
            // or stays under _model when no model comes back.
            projectorModel = StructurePrefabManager.Instance.CreateStructurePrefabImport(mlInfo, false, null, null);
            projectorModel.name = "ProjectorModel";
            projectorModel.transform.SetParent(_model.transform);
            projectorModel.transform.localRotation = Quaternion.identity;
            projectorModel.transform.localPosition = Vector3.zero;
            if (projectorModel)
            {
                if (projector)
                {
                    projector.gameObject.transform.parent = projectorModel.transform;
                }
            }
            else
            {
                if (projector)
                {
                    projector.gameObject.transform.parent = _model.transform;
                }
            }


            if (projector)
            {
                projector.gameObject.transform.localPosition = Vector3.zero;
                // The angles chosen by the LensRotate switch are applied to the model, while the
                // light keeps its own fixed local rotation.
                projectorModel.transform.localRotation = Quaternion.Euler(modelPosition);
                // Fixed orientation of the light relative to the model.
                projector.gameObject.transform.localRotation = Quaternion.Euler(180, 0, 180);
            }

            if (projectorModel)
            {
                MeshRenderer[] rList;
                rList = projectorModel.GetComponentsInChildren<MeshRenderer>();
                if (rList != null && rList.Length > 0)
                {
                    // One shared URP Lit material for all model parts, drawn from both sides in
                    // render queue 3000.
                    Material material = new Material(Shader.Find("Universal Render Pipeline/Lit"));
                    material.SetFloat("_Cull", 0);
                    material.renderQueue = 3000;
                    foreach (var r in rList)
                    {
                        if (r.gameObject.layer != LayerMask.NameToLayer("IIASurfaceLayer"))
                        {
                            r.material = material;

                            r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                            // Model parts are moved onto IIAScene, the layer that projector lights
                            // affect.
                            r.gameObject.layer = LayerMask.NameToLayer("IIAScene");
                        }
                    }
                }

                var col = projectorModel.AddComponent<BoxCollider>();

                // The collider spans the union of mesh bounds, skipping overlay-layer meshes.
                // Without meshes it falls back to a fixed box.
                Bounds allBounds = new Bounds();
                bool first = true;
                var mf = projectorModel.GetComponentsInChildren<MeshFilter>();
                if (mf != null && mf.Length > 0)
                {
                    foreach (var item in mf)
                    {
                        if (item.gameObject.layer != LayerMask.NameToLayer("IIASurfaceLayer"))
                        {
                            Bounds mb = item.mesh.bounds;
                            if (first)
                            {
                                allBounds = mb;
                                first = false;
                            }
                            else
                            {
                                allBounds.Encapsulate(mb);
                            }
                        }
                    }
                    col.center = allBounds.center;
                    col.size = allBounds.size;
                }
                else
                {
                    col.center = Vector3.zero;
                    col.size = new Vector3(0.6f, 0.2f, 0.6f);
                }
            }

            // Base-entity refresh and listeners run after the model is rebuilt. Colours are
            // re-applied last, onto the new renderers.
            InitMeshAndRender();

            Refresh?.Invoke(this);

            AppearanceProjectorModelColor();
        }

        public void SetProjectionMethod(int projectionMethod)
        {
            // Stored in the data so it persists. The shader reads it as _ProMethod.
            m_data.AdjustInfo.ProjectionMethod = projectionMethod;
            // The new method is baked into the cookie at once instead of waiting for the next
            // image push.
            shader.SetInteger("_ProMethod", projectionMethod);
            Graphics.Blit(projectorImage, cookie, shader);
        }

        public void SetImageDirection(int imageDirection)
        {
            m_data.ProjectorInfo.ImageDirection = (GarvoLio.Enumeration.ImageDirectionTypes)imageDirection;
            // As the projection method, the direction is baked into the cookie at once.
            shader.SetInteger("_ImageDirection", imageDirection);
            Graphics.Blit(projectorImage, cookie, shader);
        }

        public void SetProjectorInformation(ProjectorInformation projectorInformation, ProjectorLensTypeObject projectorLensTypeObject, AdjustInformation adjustInformation)
        {
            // The three data parts are replaced as given. SetLensType then overwrites LensZoom
            // with the lens default and reloads the model.
            this.m_data.ProjectorInfo = projectorInformation;
            this.m_data.ProjectorAndLensTypeObject = projectorLensTypeObject;
            this.m_data.ProjectorInfo.LensName = projectorLensTypeObject.LensName;
            this.m_data.AdjustInfo = adjustInformation;
            SetLensType(projectorLensTypeObject);
        }

        public void CalcProjectorLensShift()
        {
            if (aspectRatio > defaultAspect)
            {
                _ = 10 / projectiveRatio / aspectRatio;
                _ = 10 / projectiveRatio / defaultAspect;
            }
            else
            {
                _ = 10 / projectiveRatio / defaultAspect;
                _ = 10 / projectiveRatio / defaultAspect;
                _ = aspectRatio;
            }
        }

        public void SetProjectorDistanceMin(double distance)
        {
            // Only stored; it takes effect at the next overlay rebuild.
            m_data.AdjustInfo.DistanceMin = distance;
        }

        public void SetGeoSaveInIndex(int index, bool enable)
        {
            // Selects which manual_Geo_<index>.obj file GetWarpData reads, and whether it reads
            // any at all.
            this.m_data.AdjustInfo.GeoSaveInIndex = index;
            this.m_data.AdjustInfo.GeoSaveInIndexEnable = enable;
        }

        public Vector3[] GetViewFrustum()
        {
            // Projector-local corners at depth 10 in ring order top-left, top-right, bottom-right,
            // bottom-left, with the origin at index 4. The fisheye branch reorders its samples
            // into the same ring.
            Vector3[] pos5 = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
            // Same rectangle as SurfaceTick's stum, returned in a fresh array without touching
            // shared fields.
            if (m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.ZoomLens)
            {
                float width = 10;
                float im_width = width / projectiveRatio;
                float im_height = im_width / defaultAspect;

                float fwidth = 0f;
                float fheight = 0f;

                if (aspectRatio < defaultAspect)
                {
                    fheight = width / projectiveRatio / defaultAspect;
                    fwidth = fheight * aspectRatio;
                }
                else
                {
                    fwidth = width / projectiveRatio;
                    fheight = fwidth / aspectRatio;
                }
                float tx = im_width * translationX;
                float ty = im_height * translationY;

                tx = (float)-fwidth * 0.5f + tx;
                ty = (float)fheight * 0.5f + ty;

                pos5[0].x = tx;
                pos5[0].y = ty;
                pos5[0].z = width;
                pos5[1].x = tx + fwidth;
                pos5[1].y = ty;
                pos5[1].z = width;
                pos5[2].x = tx + fwidth;
                pos5[2].y = ty - fheight;
                pos5[2].z = width;
                pos5[3].x = tx;
                pos5[3].y = ty - fheight;
                pos5[3].z = width;
                pos5[4].x = 0;
                pos5[4].y = 0;
                pos5[4].z = 0;
            }
            else
            {
                // Fisheye corners are directions with |z| = 1, not points at depth 10.
                Vector3 pos1 = DrawCalculation(calcDataFisheye, 0, 0);
                Vector3 pos2 = DrawCalculation(calcDataFisheye, 0, calcDataFisheye.CalcGridResolutionV - 1);
                Vector3 pos3 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, 0);
                Vector3 pos4 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, calcDataFisheye.CalcGridResolutionV - 1);

                pos5[0].x = pos1.x;
                pos5[0].y = pos1.y;
                pos5[0].z = pos1.z;
                pos5[1].x = pos3.x;
                pos5[1].y = pos3.y;
                pos5[1].z = pos3.z;
                pos5[2].x = pos4.x;
                pos5[2].y = pos4.y;
                pos5[2].z = pos4.z;
                pos5[3].x = pos2.x;
                pos5[3].y = pos2.y;
                pos5[3].z = pos2.z;
                pos5[4].x = 0;
                pos5[4].y = 0;
                pos5[4].z = 0;
            }
            return pos5;
        }

        /// <summary>
        /// アスペクト比の演算式をメートル単位に変換
        /// </summary>
        /// <param name="aspectRatio"></param>
        /// <returns></returns>
        private AspectRatio ConvertCaluclateValueToMeters(AspectRatio aspectRatio)
        {
            // Only the first value of each formula is scaled, by 100 / 2.54 ≈ 39.37. The second
            // values and the plus/minus strings pass through unchanged.
            AspectRatio newAspectRatio = new AspectRatio
            {
                FixCaluclateValue1 = aspectRatio.FixCaluclateValue1 / 2.54f * 100f,
                FixCaluclateValue2 = aspectRatio.FixCaluclateValue2,
                FixCaluclateValue3 = aspectRatio.FixCaluclateValue3,

                MinCaluclateValue1 = aspectRatio.MinCaluclateValue1 / 2.54f * 100f,
                MinCaluclateValue2 = aspectRatio.MinCaluclateValue2,
                MinCaluclateValue3 = aspectRatio.MinCaluclateValue3,

                MaxCaluclateValue1 = aspectRatio.MaxCaluclateValue1 / 2.54f * 100f,
                MaxCaluclateValue2 = aspectRatio.MaxCaluclateValue2,
                MaxCaluclateValue3 = aspectRatio.MaxCaluclateValue3
            };

            return newAspectRatio;
        }

        /// <summary>
        /// 最終的な画面アスペクト比からレンズのむらやアスペクトレシオを加味して、実際の投影距離を求める
        /// </summary>
        /// <param name="projectorLensTypeObject"></param>
        /// <param name="projectiveRatio"></param>
        /// <returns></returns>
        private float GetCaluclateProjectiveRatio(ProjectorLensTypeObject projectorLensTypeObject, float projectiveRatio)
        {
            // Without a usable AspectRatio table on the lens, the raw zoom value is returned as
            // the ratio.
            if (projectorLensTypeObject.AspectRatio != null &&
                projectorLensTypeObject.aspectIndex >= 0 &&
                projectorLensTypeObject.aspectIndex < projectorLensTypeObject.AspectRatio.Length)
            {
                AspectRatio aspectRatio = projectorLensTypeObject.AspectRatio[0];
                aspectRatio = ConvertCaluclateValueToMeters(aspectRatio);

                var projectorAspect = projectorLensTypeObject.defaultAspect;
                float fixValue1 = 0, fixValue2 = 0, fixSymbol = 0, maxValue1 = 0, maxValue2 = 0, maxSymbol = 0;
                // A zero Fix value means the lens is described by Min and Max formulas. Otherwise
                // one fixed formula serves both ends of the zoom range.
                if (Mathf.Abs(aspectRatio.FixCaluclateValue1) < 0.000001f)
                {
                    fixValue1 = aspectRatio.MinCaluclateValue1;
                    fixValue2 = aspectRatio.MinCaluclateValue2;
                    // Any sign string other than "plus" counts as minus.
                    fixSymbol = aspectRatio.MinCaluclateValue3 == "plus" ? 1.0f : -1.0f;

                    maxValue1 = aspectRatio.MaxCaluclateValue1;
                    maxValue2 = aspectRatio.MaxCaluclateValue2;
                    maxSymbol = aspectRatio.MaxCaluclateValue3 == "plus" ? 1.0f : -1.0f;
                }
                else
                {
                    fixValue1 = aspectRatio.FixCaluclateValue1;
                    fixValue2 = aspectRatio.FixCaluclateValue2;
                    fixSymbol = aspectRatio.FixCaluclateValue3 == "plus" ? 1.0f : -1.0f;

                    maxValue1 = aspectRatio.FixCaluclateValue1;
                    maxValue2 = aspectRatio.FixCaluclateValue2;
                    maxSymbol = aspectRatio.FixCaluclateValue3 == "plus" ? 1.0f : -1.0f;
                }

                // Each formula gives screen size at distance 10 as (distance − sign·value2) /
                // value1. Value1 was already converted by 100 / 2.54. When Fix is zero, the Min
                // and Max formulas bound the zoom range; otherwise both use Fix.
                float width = (10 - fixSymbol * fixValue2) / fixValue1;
                float height = (10 - maxSymbol * maxValue2) / maxValue1;

                float originalOlalo = Mathf.Sqrt(Mathf.Pow(projectorAspect.x, 2) + Mathf.Pow(projectorAspect.y, 2));

                // Projects the diagonal onto the width using the native aspect. Both terms are
                // widths. Example: 16:9, norm √337 ≈ 18.36, diagonal 5 → width ≈ 4.36.
                float tempWidth = width * projectorAspect.x / originalOlalo;
                float tempHeight = height * projectorAspect.x / originalOlalo;

                float ratio = 1.0f;
                // Interpolates linearly by the zoom's fraction of LensZoomMin..Max. The result is
                // 10 / width, a throw ratio; a width of 4.36 gives ≈ 2.29. Equal min and max keep
                // ratio 1, so only the max formula is used.
                if (Mathf.Abs((float)(m_data.AdjustInfo.LensZoomMax - m_data.AdjustInfo.LensZoomMin)) > 0.000001f)
                {
                    // Example: LensZoomMin 1.2, LensZoomMax 1.8 and zoom 1.5 give ratio 0.5, so
                    // the two widths are averaged. The ratio is not clamped, so a zoom outside the
                    // range extrapolates.
                    ratio = (projectiveRatio - (float)m_data.AdjustInfo.LensZoomMin) / (float)(m_data.AdjustInfo.LensZoomMax - m_data.AdjustInfo.LensZoomMin);
                }
                float modifieldValue = (1 - ratio) * tempWidth + (ratio * tempHeight);
                // The formulas were evaluated at distance 10, so 10 / width is the throw ratio.
                float width2 = 10 / modifieldValue;

                return width2;
            }

            // ズーム値を設定するように
            return projectiveRatio;
        }

        /// <summary>
        /// レンズ透過率の演算値を取得
        /// </summary>
        /// <returns></returns>
        private double ConvertLensTransmittance()
        {
            // 投影輝度値の演算をしないように
            if (IsServiceUseTransmittance == false)
            {
                return 1;
            }

            // Missing transmittance data gives 1, a neutral factor.
            LensTransmittance lensTransmittance = m_data.ProjectorAndLensTypeObject.LensTransmittance;

            if (lensTransmittance == null)
                return 1;

            if (lensTransmittance.Fixed > 0)
            {
                return lensTransmittance.Fixed;
            }
            else
            {
                // When both ends are unset (≤ 0), the factor is also 1.
                if (lensTransmittance.Tele <= 0 && lensTransmittance.Wide <= 0)
                {
                    return 1;
                }

                float ratio = 0;
                if (Mathf.Abs((float)(m_data.AdjustInfo.LensZoomMax - m_data.AdjustInfo.LensZoomMin)) > 0.000001f)
                {
                    ratio = (float)((m_data.AdjustInfo.LensZoom - m_data.AdjustInfo.LensZoomMin) / (m_data.AdjustInfo.LensZoomMax - m_data.AdjustInfo.LensZoomMin));
                }

                // ratio 0 (zoom at minimum) gives Wide and ratio 1 gives Tele. Example: Tele 0.8,
                // Wide 0.9, mid zoom → 0.85. A Fixed value above zero overrides both.
                ratio = Mathf.Abs(1.0f - ratio);

                return lensTransmittance.Tele + ((lensTransmittance.Wide - lensTransmittance.Tele) * ratio);
            }
        }

        public void UpdateLensTransmittance(LensTransmittance transmittance)
        {
            ProjectorLensTypeObject projectorLensType = m_data.ProjectorAndLensTypeObject;
            projectorLensType.LensTransmittance = transmittance;

            m_data.ProjectorAndLensTypeObject = projectorLensType;
        }

        public bool GetLensShiftState()
        {
            // Returns the latest containment result without recomputing it. Ticks that stop at an
            // early guard leave it unchanged.
            return validLensShiftState;
        }

        /// <summary>
        /// Warp grid size, fill position and vertex table. −1 and null mean no grid; GetWarpData or
        /// GetNoWarpData fill them.
        /// </summary>
        int GeoGridX = -1;
        int GeoGridY = -1;
        int GeoVindex = 0;
        Vector3[] GeoVs = null;
        public void GetWarpData()
        {
            // State is cleared first, so every early return leaves no grid.
            GeoGridX = -1;
            GeoGridY = -1;
            GeoVindex = 0;
            GeoVs = null;

            if (!m_data.AdjustInfo.GeoSaveInIndexEnable)
            {
                return;
            }

            // This object's workspace folder: WorkSpacePath\SIM\Projector\<objId>\.
            string path = GetWorkSpacePath();

            if (!System.IO.Directory.Exists(path))
            {
                return;
            }

            // One warp file per saved index, under this object's workspace folder.
            string fileName = "manual_Geo_" + m_data.AdjustInfo.GeoSaveInIndex.ToString() + ".obj";

            path = System.IO.Path.Combine(path, fileName);

            if (!System.IO.File.Exists(path))
            {
                return;
            }

            // Format: a "#gridsize X Y" line, then "v x y" lines in row-major order. "v" lines
            // before gridsize are ignored. More than X·Y vertices, or any parse error, throws
            // inside the try and resets all state.
            using (System.IO.StreamReader sr = new System.IO.StreamReader(path))
            {
                string oneLine;

                while ((oneLine = sr.ReadLine()) != null)
                {
                    if (oneLine.StartsWith("#gridsize"))
                    {
                        try
                        {
                            var tmp = oneLine.Split(' ');
                            GeoGridX = System.Convert.ToInt32(tmp[1]);
                            GeoGridY = System.Convert.ToInt32(tmp[2]);
                        }
                        catch
                        {
                            GeoGridX = -1;
                            GeoGridY = -1;
                            GeoVindex = 0;
                            GeoVs = null;
                            break;
                        }
                    }
                    else if (oneLine.StartsWith("v "))
                    {
                        try
                        {
                            if ((GeoVs == null) && (GeoGridX > 0) && (GeoGridY > 0))
                            {
                                // Example: "#gridsize 121 76" allocates 9196 vertices on the first
                                // "v" line.
                                GeoVs = new Vector3[GeoGridX * GeoGridY];
                            }
                            if (GeoVs != null)
                            {
                                var tmp = oneLine.Split(' ');
                                var x = System.Convert.ToSingle(tmp[1]);
                                var y = System.Convert.ToSingle(tmp[2]);
                                // Only x and y are read, and z stays 0.
                                GeoVs[GeoVindex] = new Vector3(x, y);
                                GeoVindex++;
                            }
                        }
                        catch
                        {
                            GeoGridX = -1;
                            GeoGridY = -1;
                            GeoVindex = 0;
                            GeoVs = null;
                            break;
                        }
                    }
                }
            }

            // A file without a valid gridsize leaves no grid, so GetWarpFrustumW and GetGrid
            // return null.
            if ((GeoGridX <= 0) || (GeoGridY <= 0))
            {
                GeoGridX = -1;
                GeoGridY = -1;
                GeoVindex = 0;
                GeoVs = null;
            }
        }
        /// <summary>
        /// ユーザー領域の無歪補正用に共通のテーブルを作成
        /// </summary>
        public void GetNoWarpData()
        {
            GeoGridX = -1;
            GeoGridY = -1;
            GeoVindex = 0;
            GeoVs = null;

            GeoGridX = 121;
            GeoGridY = 76;
            GeoVindex = 0;
            // Identity grid, row-major at x + y·GeoGridX, values normalised to 0..1. GetNoGrid
            // reads it without a null check, so this must run first.
            GeoVs = new Vector3[GeoGridX * GeoGridY];

            for (int x = 0; x < GeoGridX; x++)
            {
                for (int y = 0; y < GeoGridY; y++)
                {
                    Vector3 v;
                    v = new Vector3();
                    // Example: x = 60, y = 75 → (0.5, 1).
                    v.x = x / (float)(GeoGridX - 1);
                    v.y = y / (float)(GeoGridY - 1);
                    GeoVs[x + y * GeoGridX] = v;
                }
            }
        }

        /// <summary>
        /// 歪補正領域取得
        /// </summary>
        /// <returns>歪補正情報失敗時-null/成功時-4点と原点の座標データ</returns>
        public Vector3[] GetWarpFrustumW()
        {
            // Needs a table from GetWarpData or GetNoWarpData; otherwise it returns null.
            if ((GeoVs == null) || (GeoGridX < 0) || (GeoGridY < 0))
            {
                return null;
            }

            // Starts from the same frame as GetViewFrustum.
            Vector3[] pos5 = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
            if (m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.ZoomLens)
            {
                //set 5 points of stage
                float width = 10;
                float im_width = width / projectiveRatio;
                float im_height = im_width / defaultAspect;

                float fwidth = 0f;
                float fheight = 0f;

                if (aspectRatio < defaultAspect)
                {
                    fheight = width / projectiveRatio / defaultAspect;
                    fwidth = fheight * aspectRatio;
                }
                else
                {
                    fwidth = width / projectiveRatio;
                    fheight = fwidth / aspectRatio;
                }
                float tx = im_width * translationX;
                float ty = im_height * translationY;

                tx = (float)-fwidth * 0.5f + tx;
                ty = (float)fheight * 0.5f + ty;

                pos5[0].x = tx;
                pos5[0].y = ty;
                pos5[0].z = width;
                pos5[1].x = tx + fwidth;
                pos5[1].y = ty;
                pos5[1].z = width;
                pos5[2].x = tx + fwidth;
                pos5[2].y = ty - fheight;
                pos5[2].z = width;
                pos5[3].x = tx;
                pos5[3].y = ty - fheight;
                pos5[3].z = width;
                pos5[4].x = 0;
                pos5[4].y = 0;
                pos5[4].z = 0;
            }
            else
            {
                Vector3 pos1 = DrawCalculation(calcDataFisheye, 0, 0);
                Vector3 pos2 = DrawCalculation(calcDataFisheye, 0, calcDataFisheye.CalcGridResolutionV - 1);
                Vector3 pos3 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, 0);
                Vector3 pos4 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, calcDataFisheye.CalcGridResolutionV - 1);

                pos5[0].x = pos1.x;
                pos5[0].y = pos1.y;
                pos5[0].z = pos1.z;
                pos5[1].x = pos3.x;
                pos5[1].y = pos3.y;
                pos5[1].z = pos3.z;
                pos5[2].x = pos4.x;
                pos5[2].y = pos4.y;
                pos5[2].z = pos4.z;
                pos5[3].x = pos2.x;
                pos5[3].y = pos2.y;
                pos5[3].z = pos2.z;
                pos5[4].x = 0;
                pos5[4].y = 0;
                pos5[4].z = 0;
            }

            // Index 4 becomes the projector's world position and is then used as the ray origin
            // for the four corners.
            pos5[pos5.Length - 1] = projector.transform.TransformPoint(pos5[pos5.Length - 1]);

            // In row-major order these are the four corners: first, end of row 0, last, and start
            // of the last row.
            Vector3 pos0 = GeoVs[0];
            Vector3 posx = GeoVs[GeoGridX - 1];
            Vector3 posxy = GeoVs[GeoGridX * GeoGridY - 1];
            Vector3 posy = GeoVs[GeoGridX * (GeoGridY - 1)];
            if (m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.ZoomLens)
            {

                // Standard lens: the normalised x runs right from corner 0 and y runs down from it
                // (hence the minus), across the frame's full extent.
                pos0.x = pos5[0].x + (pos0.x) * Mathf.Abs(pos5[2].x - pos5[0].x);
                pos0.y = pos5[0].y - (pos0.y) * Mathf.Abs(pos5[2].y - pos5[0].y);
                // Example: a frame from (−1.875, 1.406) to (1.875, −1.406) maps the value (0.5,
                // 0.5) to (0, 0) at depth 10.
                pos0.z = pos5[0].z;

                posx.x = pos5[0].x + (posx.x) * Mathf.Abs(pos5[2].x - pos5[0].x);
                posx.y = pos5[0].y - (posx.y) * Mathf.Abs(pos5[2].y - pos5[0].y);
                posx.z = pos5[0].z;

                posxy.x = pos5[0].x + (posxy.x) * Mathf.Abs(pos5[2].x - pos5[0].x);
                posxy.y = pos5[0].y - (posxy.y) * Mathf.Abs(pos5[2].y - pos5[0].y);
                posxy.z = pos5[0].z;

                posy.x = pos5[0].x + (posy.x) * Mathf.Abs(pos5[2].x - pos5[0].x);
                posy.y = pos5[0].y - (posy.y) * Mathf.Abs(pos5[2].y - pos5[0].y);
                posy.z = pos5[0].z;
            }
            else
            {
                // Fisheye: the normalised value is scaled to the 0..99 grid coordinates and turned
                // into a direction.
                pos0 *= 99.0f;
                pos0 = DrawCalculation(calcDataFisheye, pos0.x, pos0.y);

                posx *= 99.0f;
                posx = DrawCalculation(calcDataFisheye, posx.x, posx.y);

                posxy *= 99.0f;
                posxy = DrawCalculation(calcDataFisheye, posxy.x, posxy.y);

                posy *= 99.0f;
                posy = DrawCalculation(calcDataFisheye, posy.x, posy.y);
            }

            pos5[0] = pos0;
            pos5[1] = posx;
            pos5[2] = posxy;
            pos5[3] = posy;
            Ray ray = new Ray();
            // Each corner is cast from the lens in world space. A miss gives a point 1000 units
            // out, and FixP pulls every result slightly towards the lens.
            for (int i = 0; i < pos5.Length - 1; i++)
            {
                Vector3 tmp = pos5[i];
                ray.direction = projector.transform.TransformVector(pos5[i]);
                ray.origin = pos5[pos5.Length - 1];
                if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                {
                    tmp = hit.point;
                }
                else
                {
                    tmp = ray.GetPoint(1000);
                }
                tmp = FixP(tmp);
                pos5[i] = tmp;
            }

            return pos5;
        }
        /// <summary>
        ///  投影領域取得
        /// </summary>
        /// <returns>3D空間上の4点データ</returns>
        public Vector3[] GetViewFrustumW()
        {
            // World-space counterpart of GetViewFrustum, with the corner directions raycast onto
            // IIAScene surfaces.
            Vector3[] posw5 = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };

            if (m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.ZoomLens)
            {
                float width = 10;
                float im_width = width / projectiveRatio;
                float im_height = im_width / defaultAspect;

                float fwidth = 0f;
                float fheight = 0f;

                if (aspectRatio < defaultAspect)
                {
                    fheight = width / projectiveRatio / defaultAspect;
                    fwidth = fheight * aspectRatio;
                }
                else
                {
                    fwidth = width / projectiveRatio;
                    fheight = fwidth / aspectRatio;
                }
                float tx = im_width * translationX;
                float ty = im_height * translationY;

                tx = (float)-fwidth * 0.5f + tx;
                ty = (float)fheight * 0.5f + ty;

                posw5[0].x = tx;
                posw5[0].y = ty;
                posw5[0].z = width;
                posw5[1].x = tx + fwidth;
                posw5[1].y = ty;
                posw5[1].z = width;
                posw5[2].x = tx + fwidth;
                posw5[2].y = ty - fheight;
                posw5[2].z = width;
                posw5[3].x = tx;
                posw5[3].y = ty - fheight;
                posw5[3].z = width;
                posw5[4].x = 0;
                posw5[4].y = 0;
                posw5[4].z = 0;
            }
            else
            {
                Vector3 pos1 = DrawCalculation(calcDataFisheye, 0, 0);
                Vector3 pos2 = DrawCalculation(calcDataFisheye, 0, calcDataFisheye.CalcGridResolutionV - 1);
                Vector3 pos3 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, 0);
                Vector3 pos4 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, calcDataFisheye.CalcGridResolutionV - 1);

                posw5[0].x = pos1.x;
                posw5[0].y = pos1.y;
                posw5[0].z = pos1.z;
                posw5[1].x = pos3.x;
                posw5[1].y = pos3.y;
                posw5[1].z = pos3.z;
                posw5[2].x = pos4.x;
                posw5[2].y = pos4.y;
                posw5[2].z = pos4.z;
                posw5[3].x = pos2.x;
                posw5[3].y = pos2.y;
                posw5[3].z = pos2.z;
                posw5[4].x = 0;
                posw5[4].y = 0;
                posw5[4].z = 0;
            }

            // Index 4 becomes the world lens position. The corners become world hit points, or
            // 1000-unit misses, pulled in by FixP.
            posw5[posw5.Length - 1] = projector.transform.TransformPoint(posw5[posw5.Length - 1]);

            Ray ray = new Ray();
            for (int i = 0; i < posw5.Length - 1; i++)
            {
                Vector3 tmp = posw5[i];
                ray.direction = projector.transform.TransformVector(posw5[i]);
                ray.origin = posw5[posw5.Length - 1];
                if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                {
                    tmp = hit.point;
                }
                else
                {
                    tmp = ray.GetPoint(1000);
                }
                tmp = FixP(tmp);
                posw5[i] = tmp;
            }
            return posw5;
        }

        /// <summary>
        /// 歪補正領域UI表示用の格子情報取得
        /// </summary>
        /// <returns>歪補正情報失敗時-null/成功時-格子線データ</returns>
        public List<List<Vector3>> GetGrid()
        {
            if ((GeoVs == null) || (GeoGridX < 0) || (GeoGridY < 0))
            {
                return null;
            }

            Vector3[] pos5 = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
            if (m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.ZoomLens)
            {
                //set 5 points of stage
                float width = 10;
                float im_width = width / projectiveRatio;
                float im_height = im_width / defaultAspect;

                float fwidth = 0f;
                float fheight = 0f;

                if (aspectRatio < defaultAspect)
                {
                    fheight = width / projectiveRatio / defaultAspect;
                    fwidth = fheight * aspectRatio;
                }
                else
                {
                    fwidth = width / projectiveRatio;
                    fheight = fwidth / aspectRatio;
                }
                float tx = im_width * translationX;
                float ty = im_height * translationY;

                tx = (float)-fwidth * 0.5f + tx;
                ty = (float)fheight * 0.5f + ty;

                pos5[0].x = tx;
                pos5[0].y = ty;
                pos5[0].z = width;
                pos5[1].x = tx + fwidth;
                pos5[1].y = ty;
                pos5[1].z = width;
                pos5[2].x = tx + fwidth;
                pos5[2].y = ty - fheight;
                pos5[2].z = width;
                pos5[3].x = tx;
                pos5[3].y = ty - fheight;
                pos5[3].z = width;
                pos5[4].x = 0;
                pos5[4].y = 0;
                pos5[4].z = 0;
            }
            else
            {
                Vector3 pos1 = DrawCalculation(calcDataFisheye, 0, 0);
                Vector3 pos2 = DrawCalculation(calcDataFisheye, 0, calcDataFisheye.CalcGridResolutionV - 1);
                Vector3 pos3 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, 0);
                Vector3 pos4 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, calcDataFisheye.CalcGridResolutionV - 1);

                pos5[0].x = pos1.x;
                pos5[0].y = pos1.y;
                pos5[0].z = pos1.z;
                pos5[1].x = pos3.x;
                pos5[1].y = pos3.y;
                pos5[1].z = pos3.z;
                pos5[2].x = pos4.x;
                pos5[2].y = pos4.y;
                pos5[2].z = pos4.z;
                pos5[3].x = pos2.x;
                pos5[3].y = pos2.y;
                pos5[3].z = pos2.z;
                pos5[4].x = 0;
                pos5[4].y = 0;
                pos5[4].z = 0;
            }

            int W = 11;
            int H = 11;
            int[] x_idx = new int[W];
            int[] y_idx = new int[H];
            for (int i = 0; i < W; i++)
            {
                // Picks 11 evenly spaced rows and columns of the warp grid. Math.Round rounds
                // halves to even: with GeoGridY = 76 the step is 7.5, so index 1 → 8 and index 3 →
                // 22. GeoGridX = 121 gives 0, 12, …, 120.
                x_idx[i] = (int)System.Math.Round(i * (double)(GeoGridX - 1) / (W - 1));
            }
            for (int i = 0; i < H; i++)
            {
                y_idx[i] = (int)System.Math.Round(i * (double)(GeoGridY - 1) / (H - 1));
            }

            // The result holds H row polylines followed by W column polylines, 22 lists in total.
            List<List<Vector3>> grids = new List<List<Vector3>>();
            Ray ray = new Ray();
            for (int y = 0; y < H; y++)
            {
                List<Vector3> grid_y = new List<Vector3>();
                grids.Add(grid_y);
                for (int x = 0; x < W; x++)
                {
                    // Row-major lookup at row y_idx[y] and column x_idx[x].
                    int geoIndex = y_idx[y] * GeoGridX + x_idx[x];
                    Vector3 pos = GeoVs[geoIndex];
                    if (m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.ZoomLens)
                    {
                        // Standard-lens mapping as in GetWarpFrustumW: the table value is a
                        // fraction of the frame measured from corner 0.
                        pos.x = pos5[0].x + (pos.x) * Mathf.Abs(pos5[2].x - pos5[0].x);
                        pos.y = pos5[0].y - (pos.y) * Mathf.Abs(pos5[2].y - pos5[0].y);
                        pos.z = pos5[0].z;
                    }
                    else
                    {
                        pos *= 99.0f;
                        pos = DrawCalculation(calcDataFisheye, pos.x, pos.y);
                    }
                    ray.direction = projector.transform.TransformVector(pos);
                    ray.origin = projector.transform.TransformPoint(Vector3.zero);
                    if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                    {
                        pos = hit.point;
                    }
                    else
                    {
                        pos = ray.GetPoint(1000);
                    }
                    pos = FixP(pos);
                    grid_y.Add(pos);
                }
            }
            // The columns use the same sample points in the other order, so every point is raycast
            // twice.
            for (int x = 0; x < W; x++)
            {
                List<Vector3> grid_x = new List<Vector3>();
                grids.Add(grid_x);
                for (int y = 0; y < H; y++)
                {
                    int geoIndex = y_idx[y] * GeoGridX + x_idx[x];
                    Vector3 pos = GeoVs[geoIndex];
                    if (m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.ZoomLens)
                    {
                        pos.x = pos5[0].x + (pos.x) * Mathf.Abs(pos5[2].x - pos5[0].x);
                        pos.y = pos5[0].y - (pos.y) * Mathf.Abs(pos5[2].y - pos5[0].y);
                        pos.z = pos5[0].z;
                    }
                    else
                    {
                        pos *= 99.0f;
                        pos = DrawCalculation(calcDataFisheye, pos.x, pos.y);
                    }
                    ray.direction = projector.transform.TransformVector(pos);
                    ray.origin = projector.transform.TransformPoint(Vector3.zero);
                    if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                    {
                        pos = hit.point;
                    }
                    else
                    {
                        pos = ray.GetPoint(1000);
                    }
                    pos = FixP(pos);
                    grid_x.Add(pos);
                }
            }
            return grids;
        }

        /// <summary>
        /// ユーザー領域の無歪補正用格子情報(11x11固定)を取得
        /// </summary>
        /// <returns>11x11固定で格子線データ</returns>
        public List<List<Vector3>> GetNoGrid()
        {
            // Output layout matches GetGrid: 11 row polylines, then 11 column polylines of world
            // points.
            Vector3[] pos5 = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
            if (m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.ZoomLens)
            {
                //set 5 points of stage
                float width = 10;
                float im_width = width / projectiveRatio;
                float im_height = im_width / defaultAspect;

                float fwidth = 0f;
                float fheight = 0f;

                if (aspectRatio < defaultAspect)
                {
                    fheight = width / projectiveRatio / defaultAspect;
                    fwidth = fheight * aspectRatio;
                }
                else
                {
                    fwidth = width / projectiveRatio;
                    fheight = fwidth / aspectRatio;
                }
                float tx = im_width * translationX;
                float ty = im_height * translationY;

                tx = (float)-fwidth * 0.5f + tx;
                ty = (float)fheight * 0.5f + ty;

                pos5[0].x = tx;
                pos5[0].y = ty;
                pos5[0].z = width;
                pos5[1].x = tx + fwidth;
                pos5[1].y = ty;
                pos5[1].z = width;
                pos5[2].x = tx + fwidth;
                pos5[2].y = ty - fheight;
                pos5[2].z = width;
                pos5[3].x = tx;
                pos5[3].y = ty - fheight;
                pos5[3].z = width;
                pos5[4].x = 0;
                pos5[4].y = 0;
                pos5[4].z = 0;
            }
            else
            {
                Vector3 pos1 = DrawCalculation(calcDataFisheye, 0, 0);
                Vector3 pos2 = DrawCalculation(calcDataFisheye, 0, calcDataFisheye.CalcGridResolutionV - 1);
                Vector3 pos3 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, 0);
                Vector3 pos4 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, calcDataFisheye.CalcGridResolutionV - 1);

                pos5[0].x = pos1.x;
                pos5[0].y = pos1.y;
                pos5[0].z = pos1.z;
                pos5[1].x = pos3.x;
                pos5[1].y = pos3.y;
                pos5[1].z = pos3.z;
                pos5[2].x = pos4.x;
                pos5[2].y = pos4.y;
                pos5[2].z = pos4.z;
                pos5[3].x = pos2.x;
                pos5[3].y = pos2.y;
                pos5[3].z = pos2.z;
                pos5[4].x = 0;
                pos5[4].y = 0;
                pos5[4].z = 0;
            }

            int W = 11;
            int H = 11;
            int[] x_idx = new int[W];
            int[] y_idx = new int[H];
            for (int i = 0; i < W; i++)
            {
                x_idx[i] = (int)System.Math.Round(i * (double)(GeoGridX - 1) / (W - 1));
            }
            for (int i = 0; i < H; i++)
            {
                y_idx[i] = (int)System.Math.Round(i * (double)(GeoGridY - 1) / (H - 1));
            }

            List<List<Vector3>> grids = new List<List<Vector3>>();
            Ray ray = new Ray();
            for (int y = 0; y < H; y++)
            {
                List<Vector3> grid_y = new List<Vector3>();
                grids.Add(grid_y);
                for (int x = 0; x < W; x++)
                {
                    int geoIndex = y_idx[y] * GeoGridX + x_idx[x];
                    Vector3 pos = GeoVs[geoIndex];
                    if (m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.ZoomLens)
                    {
                        pos.x = pos5[0].x + (pos.x) * Mathf.Abs(pos5[2].x - pos5[0].x);
                        pos.y = pos5[0].y - (pos.y) * Mathf.Abs(pos5[2].y - pos5[0].y);
                        pos.z = pos5[0].z;
                    }
                    else
                    {
                        pos *= 99.0f;
                        pos = DrawCalculation(calcDataFisheye, pos.x, pos.y);
                    }
                    ray.direction = projector.transform.TransformVector(pos);
                    ray.origin = projector.transform.TransformPoint(Vector3.zero);
                    if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                    {
                        pos = hit.point;
                    }
                    else
                    {
                        pos = ray.GetPoint(1000);
                    }
                    pos = FixP(pos);
                    grid_y.Add(pos);
                }
            }

            for (int x = 0; x < W; x++)
            {
                List<Vector3> grid_x = new List<Vector3>();
                grids.Add(grid_x);
                for (int y = 0; y < H; y++)
                {
                    int geoIndex = y_idx[y] * GeoGridX + x_idx[x];
                    Vector3 pos = GeoVs[geoIndex];
                    if (m_data.ProjectorAndLensTypeObject.LensType == LensTypeEnum.ZoomLens)
                    {
                        pos.x = pos5[0].x + (pos.x) * Mathf.Abs(pos5[2].x - pos5[0].x);
                        pos.y = pos5[0].y - (pos.y) * Mathf.Abs(pos5[2].y - pos5[0].y);
                        pos.z = pos5[0].z;
                    }
                    else
                    {
                        pos *= 99.0f;
                        pos = DrawCalculation(calcDataFisheye, pos.x, pos.y);
                    }
                    ray.direction = projector.transform.TransformVector(pos);
                    ray.origin = projector.transform.TransformPoint(Vector3.zero);
                    if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("IIAScene"))))
                    {
                        pos = hit.point;
                    }
                    else
                    {
                        pos = ray.GetPoint(1000);
                    }
                    pos = FixP(pos);
                    grid_x.Add(pos);
                }
            }
            return grids;
        }

        private Vector3 FixP(Vector3 p)
        {
            // Moves the point 0.2 % towards the lens in projector space, so a hit 5 m away ends up
            // at 4.99 m, just in front of the surface.
            p = projector.transform.InverseTransformPoint(p);
            p *= 0.998f;
            p = projector.transform.TransformPoint(p);
            return p;
        }

        /// <summary>
        /// Same frame and polygon as SurfaceTick, without drawing, so the validity check also runs
        /// outside PREVIEW.
        /// </summary>
        private void CalcLensShiftState()
        {
            // Without at least two limit vertices the state is left as it was.
            if (localLensShiftVps != null && localLensShiftVps.Length > 1)
            {
                float width = 10;
                float im_width = width / projectiveRatio;
                float im_height = im_width / defaultAspect;

                float fwidth = 0f;
                float fheight = 0f;

                if (aspectRatio < defaultAspect)
                {
                    fheight = width / projectiveRatio / defaultAspect;
                    fwidth = fheight * aspectRatio;
                }
                else
                {
                    fwidth = width / projectiveRatio;
                    fheight = fwidth / aspectRatio;
                }
                float tx = im_width * translationX;
                float ty = im_height * translationY;

                tx = (float)-fwidth * 0.5f + tx;
                ty = (float)fheight * 0.5f + ty;

                stum[0].x = tx;
                stum[0].y = ty;
                stum[0].z = width;
                stum[1].x = tx + fwidth;
                stum[1].y = ty;
                stum[1].z = width;
                stum[2].x = tx + fwidth;
                stum[2].y = ty - fheight;
                stum[2].z = width;
                stum[3].x = tx;
                stum[3].y = ty - fheight;
                stum[3].z = width;
                stum[4].x = 0;
                stum[4].y = 0;
                stum[4].z = 0;

                stums.Clear();
                stums.Add(stum[0]);
                stums.Add(stum[1]);
                stums.Add(stum[2]);
                stums.Add(stum[3]);

                lensShifts.Clear();
                for (int i = 0; i < localLensShiftVps.Length - 1; i++)
                {
                    Vector3 v1 = new Vector3(im_width * localLensShiftVps[i].x, im_height * localLensShiftVps[i].y, width);
                    lensShifts.Add(v1);

                    if (i == localLensShiftVps.Length - 2)
                    {
                        Vector3 v2 = new Vector3(im_width * localLensShiftVps[i + 1].x, im_height * localLensShiftVps[i + 1].y, width);
                        lensShifts.Add(v2);
                    }
                }

                IsPolygonInsidePolygon(lensShifts, stums);
            }
        }

        private void CalcLensShiftStateFisheye()
        {
            // Mirrors the fisheye branch of SurfaceTickFisheye that runs when the limit area is
            // hidden. Without at least two limit vertices the state is left unchanged.
            if (localLensShiftVps != null && localLensShiftVps.Length > 1)
            {
                lensShifts.Clear();
                stums.Clear();
                Vector3 p = DrawCalculation(calcDataFisheyeDefaultShiftAndAspect, 0, 0);
                float width = Mathf.Abs(p.x * 2.0f);
                float height = Mathf.Abs(p.y * 2.0f);
                float originalW = p.z;
                p = DrawCalculation(calcDataFisheye, 0, 0);
                Vector3 p3 = DrawCalculation(calcDataFisheye, 0, calcDataFisheye.CalcGridResolutionV - 1);
                Vector3 p2 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, 0);
                Vector3 p4 = DrawCalculation(calcDataFisheye, calcDataFisheye.CalcGridResolutionH - 1, calcDataFisheye.CalcGridResolutionV - 1);

                stums.Add(p);
                stums.Add(p3);
                stums.Add(p2);
                stums.Add(p4);

                for (int i = 0; i < localLensShiftVps.Length - 1; i++)
                {
                    Vector3 v1 = new Vector3(width * localLensShiftVps[i].x, height * localLensShiftVps[i].y, originalW);

                    lensShifts.Add(v1);

                    if (i == localLensShiftVps.Length - 2)
                    {
                        Vector3 v2 = new Vector3(width * localLensShiftVps[i + 1].x, height * localLensShiftVps[i + 1].y, originalW);
                        lensShifts.Add(v2);
                    }
                }

                IsPolygonInsidePolygon(lensShifts, stums);
            }
        }

        /// <summary>
        /// レンズシフト状態が変わったらUIに知らせる
        /// </summary>
        /// <param name="validLensShiftState"></param>
        private void SendToUIMessageLensShiftState(bool validLensShiftState)
        {
            // Sends this object's id and the new state through the shared-memory message channel.
            ShareMemoryMsgManager.Instance.ToolMsg.LensShiftStateChangeUnity(this.objId, validLensShiftState);
        }

        private string GetWorkSpacePath()
        {
            // Joined with backslashes and ending in a separator. GetWarpData appends the file name
            // with Path.Combine.
            return DXFExporter.Instance.WorkSpacePath + "\\SIM\\Projector\\" + objId + "\\";
        }
    }
}
