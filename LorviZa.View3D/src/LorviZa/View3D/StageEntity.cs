/*
 * Builds and maintains a scene's stage: an indoor box mesh or an outdoor ground plane, two
 * directional lights, global render settings, and grid and wall overlays drawn per camera.
 * CreateObj and RefreshObject copy the entity's model into a static field, which the static
 * StageSize reads. RefreshObject then rebuilds the mesh and collider, pushes origin and ranging
 * settings into HandleEditor.Instance, creates the lights on first use and applies lighting for
 * the current edit mode. The Set* methods replace one part of the model and rerun the whole
 * refresh. RefreshCommandBuffer draws cached grid and wall meshes for the stage type.
 */
using System;


using IIALib = LorviZa.Model;
using IIAView = LorviZa.View3D;

using UnityEngine;
using Battlehub.RTHandles;
using System.Xml.Linq;
using Battlehub.Utils;
using Battlehub.RTCommon;
namespace LorviZa.View3D
{
    public class StageEntity : BaseEntity
    {
        /// <summary>
        /// Shared by every StageEntity and overwritten by whichever one last ran CreateObj or
        /// RefreshObject. StageSize dereferences it, so one of those must have run before StageSize
        /// is read.
        /// </summary>
        private static IIALib.StageObject staticm_Data;
        /// <summary>
        /// Both lights are created lazily by RefreshAppearance as children of the stage object, and
        /// are then reused on later refreshes.
        /// </summary>
        private Light StageLight1;
        private Light StageLight2;
        /// <summary>
        /// Overlay meshes are cached alongside the size they were built for; a draw rebuilds a mesh
        /// only when the stage size no longer matches.
        /// </summary>
        private Mesh m_inGridMesh;
        private Vector3 m_inGridSize;
        private Mesh m_outGridMesh;
        private Vector3 m_outGridSize;
        private Mesh m_wallMesh;
        private Vector3 m_wallSize;
        /// <summary>
        /// Created on first draw and reused, so refreshing the command buffers does not allocate
        /// new materials.
        /// </summary>
        private Material m_gridMat;
        private Material m_wallMat;

        /// <summary>
        /// Reports the stage extent as the meshes use it. For outdoor stages the height is replaced
        /// with 500, the same value CreateOutDoor and OutDoorGizmoDraw use; for example, a size of
        /// (20, 3, 30) reads as (20, 500, 30).
        /// </summary>
        public static IIALib.IIAVector3 StageSize
        {
            get
            {
                switch (staticm_Data.Property.Type)
                {
                    case IIALib.StageTypes.InDoor:
                        return staticm_Data.Property.Size;
                    case IIALib.StageTypes.OutDoor:
                        return new IIALib.IIAVector3(staticm_Data.Property.Size.X, 500, staticm_Data.Property.Size.Z);
                    // Types other than indoor and outdoor report the stored size unchanged.
                    default:
                        return staticm_Data.Property.Size;
                }
            }
        }
        /// <summary>
        /// Name        ：StageEntity
        /// Description ：クラスのコンストラクタ
        /// Inputs      ：data - StageObject
        /// References  ：
        /// Language    ：C#
        /// </summary>
        public StageEntity(IIALib.BaseObject data) : base(data)
        {
            // A mismatch is only logged and construction continues; m_data's cast then throws
            // InvalidCastException on first use.
            if ((data is IIALib.StageObject) == false)
            {
                Debug.LogError("data type is not type of StageEntity");
            }
        }
        /// <summary>
        /// Casts the base data on every access, so a null data gives null here rather than an
        /// exception.
        /// </summary>
        private IIALib.StageObject m_data
        {
            get
            {
                return (IIALib.StageObject)data;
            }
        }
        /// <summary>
        /// Clicking in the view never selects the stage.
        /// </summary>
        public override bool ClickToSelect => false;

        /// <summary>
        /// Name        ：Init
        /// Description ：初期化処理
        /// Inputs      ：無し
        /// References  ：
        /// Language    ：C#
        /// </summary>
        public override void Init()
        {
            base.Init();
        }


        /// <summary>
        /// Name        ：SelectionHightLight
        /// Description ：エンティティの選択変更処理
        /// Inputs      ：
        /// References  ：
        /// Language    ：C#
        /// </summary>
        public override bool SelectionHightLight => false;
        /// <summary>
        /// Name        ：CreateObj
        /// Description ：エンティティオブジェクト作成
        /// Inputs      ：callback オブジェクト生成後に行う処理
        /// References  ：
        /// Language    ：C#
        /// </summary>
        public override void CreateObj(Action<object> callback = null)
        {
            base.CreateObj(callback);
            // Set right after base creation so StageSize works as soon as the stage exists.
            staticm_Data = this.m_data;
            if (_gameObject != null)
            {
                // SetLight later writes _Exposure to RenderSettings.skybox, so those writes land
                // on this copy rather than on the material it was copied from. Every call makes a
                // fresh copy.
                RenderSettings.skybox = new Material(RenderSettings.skybox);       //スカイボックス変更により、3d空間の一部が影響されないように

                if (this.Parent != null)
                {
                    _gameObject.transform.SetParent(this.Parent.gameObject.transform);
                }
                // RefreshAppearance sets the same origin again, so the origin stays in sync after
                // later edits.
                HandleEditor.Instance.setOriginPos = new Vector3(m_data.UserCoordinate.X, m_data.UserCoordinate.Y, m_data.UserCoordinate.Z);
                if (callback != null)
                {
                    // The callback runs only when a game object was created; otherwise the caller
                    // gets no notification.
                    callback(_gameObject);
                }
            }
        }
        /// <summary>
        /// Order matters: RefreshAppearance calls SetLight, which needs the lights it has just
        /// created. The layer is applied last, after the model and lights exist.
        /// </summary>
        protected override void RefreshObject(IIALib.BaseObject data = null)
        {
            base.RefreshObject(data);
            //更新
            staticm_Data = this.m_data;
            RefreshProperty();
            RefreshAppearance();
            SetLayer(LayerMask.NameToLayer("IIAScene"));
        }

        /// <summary>
        /// Name        ：RefreshProperty
        /// Description ：Property情報を更新処理
        /// Inputs      ：無し
        /// References  ：
        /// Language    ：C#
        /// </summary>
        private void RefreshProperty()
        {
            //モデルを作成(或いはモデル更新)
            CreateOrRefreshModel();

            //メッシュとレンダーを初期化
            this.InitMeshAndRender();
        }

        /// <summary>
        /// Name        ：RefreshAppearance
        /// Description ：Appearance情報を更新処理
        /// Inputs      ：無し
        /// References  ：
        /// Language    ：C#
        /// </summary>
        private void RefreshAppearance()
        {
            //オーブジェクトの表示設定
            HandleEditor.Instance.isShowOrigin = m_data.Appearance.Stage.ShowOrigin;
            // The lock flag is passed straight through as the origin-move flag, with no inversion.
            HandleEditor.Instance.isMoveOrigin = m_data.StageLock;

            //測距表示設定
            HandleEditor.Instance.IsShowDisPoint1 = m_data.Appearance.Ranging.ShowStartPoint;
            HandleEditor.Instance.IsShowDisPoint2 = m_data.Appearance.Ranging.ShowEndPoint;
            // Model vectors are copied field by field into Unity vectors for the ranging start and
            // end points.
            HandleEditor.Instance.SetDisPoint1Pos = new Vector3(m_data.Appearance.Ranging.StartPoint.X, m_data.Appearance.Ranging.StartPoint.Y, m_data.Appearance.Ranging.StartPoint.Z);
            HandleEditor.Instance.SetDisPoint2Pos = new Vector3(m_data.Appearance.Ranging.EndPoint.X, m_data.Appearance.Ranging.EndPoint.Y, m_data.Appearance.Ranging.EndPoint.Z);
            HandleEditor.Instance.setOriginPos = new Vector3(m_data.UserCoordinate.X, m_data.UserCoordinate.Y, m_data.UserCoordinate.Z);

            //2光源を作成
            if (this.StageLight1 == null)
            {
                // Both lights come from the same resource prefab. Rotations of (45,45,0) and
                // (225,45,0) give directions that are exact opposites, so both sides of the stage
                // receive light.
                var light1 = GameObject.Instantiate((GameObject)Resources.Load("Directional Light1"));
                light1.transform.SetParent(this.gameObject.transform);
                light1.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.Euler(45, 45, 0));
                light1.name = "directional1";
                this.StageLight1 = light1.GetComponent<Light>();
                // The mask is set at creation and reassigned after SetLight on every refresh.
                this.StageLight1.renderingLayerMask = 129;
            }
            if (this.StageLight2 == null)
            {
                var light2 = GameObject.Instantiate((GameObject)Resources.Load("Directional Light1"));
                light2.transform.SetParent(this.gameObject.transform);
                light2.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.Euler(225, 45, 0));
                light2.name = "directional2";
                this.StageLight2 = light2.GetComponent<Light>();
                this.StageLight2.renderingLayerMask = 129;
            }
            // Type and shadows are forced on each refresh, whatever the prefab holds.
            this.StageLight1.type = LightType.Directional;
            this.StageLight1.shadows = LightShadows.None;
            this.StageLight2.type = LightType.Directional;
            this.StageLight2.shadows = LightShadows.None;

            // Must follow light creation, since SetLight writes to both lights without null
            // checks.
            this.SetLight(this.editModeType);
            this.StageLight1.renderingLayerMask = 129;
            this.StageLight2.renderingLayerMask = 129;

            //方位角
            RenderSettings.sun.transform.eulerAngles = new Vector3(m_data.Appearance.ZenithAngle.X + 90, m_data.Appearance.ZenithAngle.Y, 0);
        }

        /// <summary>
        /// Name        ：CreateOrRefreshModel
        /// Description ：背景を作るかまたは更新処理
        /// Inputs      ：無し
        /// References  ：
        /// Language    ：C#
        /// </summary>
        private void CreateOrRefreshModel()
        {
            // The model child is created once. On later refreshes the old MeshCollider is
            // destroyed immediately, so the AddComponent below yields one collider for the new
            // mesh instead of piling up collider after collider.
            if (this._model == null)
            {
                this._model = new GameObject();
                this._model.transform.SetParent(this.gameObject.transform);
                this._model.transform.localPosition = Vector3.zero;
                this._model.transform.localRotation = Quaternion.identity;
                this._model.name = "model";

            }
            else
            {
                var meshCollider = this._model.GetComponent<MeshCollider>();
                if (meshCollider != null)
                {
                    GameObject.DestroyImmediate(meshCollider);
                }
            }
            // An unrecognized stage type leaves the mesh null, and the filter is then given no
            // mesh.
            var mesh = (Mesh)null;
            switch (m_data.Property.Type)
            {
                case IIALib.StageTypes.InDoor:
                    mesh = this.CreateInDoor();
                    break;
                case IIALib.StageTypes.OutDoor:
                    mesh = this.CreateOutDoor();
                    break;
                default:
                    break;
            }
            var meshFilter = this._model.GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                meshFilter = this._model.AddComponent<MeshFilter>();
            }
            meshFilter.mesh = mesh;
            // Added only after the filter holds the new mesh; it is added unconditionally because
            // the old collider was removed above.
            this._model.AddComponent<MeshCollider>();

            var renderer = this._model.GetComponent<MeshRenderer>();
            if (renderer == null)
            {
                renderer = this._model.AddComponent<MeshRenderer>();
            }
            // A new Lit material is created on every refresh; smoothness 0 makes the surface
            // matte.
            renderer.material = new Material(Shader.Find("Universal Render Pipeline/Lit"));
            renderer.material.SetFloat("_Smoothness", 0);
            // Each channel is divided by 255, mapping the model's 0–255 colour values onto Unity's
            // 0–1 Color range.
            renderer.material.color = new Color(m_data.Appearance.Stage.WallColor.r / 255, m_data.Appearance.Stage.WallColor.g / 255, m_data.Appearance.Stage.WallColor.b / 255, m_data.Appearance.Stage.WallColor.a / 255);
        }

        /// <summary>
        /// Name        ：CreateInDoor
        /// Description ：屋内アセットを作成
        /// Inputs      ：無し
        /// References  ：
        /// Language    ：C#
        /// </summary>
        private Mesh CreateInDoor()
        {
            // Builds a box centred on the origin in X and Z, with the floor at Y=0 and the ceiling
            // at Y=height. Each of the six faces has its own four vertices (24 in all) so
            // RecalculateNormals gives flat per-face normals instead of averaging at corners.
            var size = m_data.Property.Size;
            var x = size.X;
            var y = size.Y;
            var z = size.Z;
            var vertices = new Vector3[]
            {
            new Vector3(-x / 2, 0, z / 2),
            new Vector3(x / 2, 0, z / 2),
            new Vector3(x / 2, 0, -z / 2),
            new Vector3(-x / 2, 0, -z / 2),
            new Vector3(-x / 2, y, z / 2),
            new Vector3(x / 2,y, z / 2),
            new Vector3(x / 2, y, -z / 2),
            new Vector3(-x / 2, y, -z / 2),

            new Vector3(-x / 2, 0, z / 2),
            new Vector3(-x / 2, y, z / 2),
            new Vector3(-x / 2, y, -z / 2),
            new Vector3(-x / 2, 0, -z / 2),

            new Vector3(x / 2, 0, z / 2),
            new Vector3(x / 2, y, z / 2),
            new Vector3(x / 2, y, -z / 2),
            new Vector3(x / 2, 0, -z / 2),

            new Vector3(-x / 2, 0, z / 2),
            new Vector3(-x / 2, y, z / 2),
            new Vector3(x / 2,y, z / 2),
            new Vector3(x / 2, 0, z / 2),

            new Vector3(-x / 2, 0, -z / 2),
            new Vector3(-x / 2, y, -z / 2),
            new Vector3(x / 2, y, -z / 2),
            new Vector3(x / 2, 0, -z / 2),
            };
            // Two triangles per face, 12 in total. Each is wound so that it faces into the box;
            // for example, floor 0,1,2 runs clockwise seen from above, so the surfaces are seen
            // from inside and culled from outside.
            var triangles = new int[]
            {
            0,1,2,
            2,3,0,
            4,6,5,
            4,7,6,
            8,10,9,
            8,11,10,
            12,13,14,
            12,14,15,
            16,17,18,
            18,19,16,
            20,22,21,
            20,23,22,
            };

            // Normals are computed after vertices and triangles are set, so the Lit material
            // shades each face.
            var mesh = new Mesh { vertices = vertices, triangles = triangles };
            mesh.RecalculateNormals();
            return mesh;
        }
        /// <summary>
        /// Name        ：CreateOutDoor
        /// Description ：屋外アセットを作成
        /// Inputs      ：無し
        /// References  ：
        /// Language    ：C#
        /// </summary>
        private Mesh CreateOutDoor()
        {
            // Height is forced to 500 but not used by this mesh; only X and Z shape the ground
            // quad.
            var size = m_data.Property.Size;
            size.Y = 500;
            var x = size.X;
            var y = size.Y;
            var z = size.Z;
            // A single quad at Y=0 centred on the origin, wound like the indoor floor so it faces
            // up.
            var vertices = new Vector3[]
            {
                        new Vector3(-x / 2, 0, z / 2),
            new Vector3(x / 2, 0, z / 2),
            new Vector3(x / 2, 0, -z / 2),
            new Vector3(-x / 2, 0, -z / 2),
            };
            var triangles = new int[]
            {
            0,1,2,
            2,3,0,
            };
            var mesh = new Mesh { vertices = vertices, triangles = triangles };
            mesh.RecalculateNormals();
            return mesh;
        }
        /// <summary>
        /// Name        ：InDoorGizmoDraw
        /// Description ：屋内アセットを描画
        /// Inputs      ：無し
        /// References  ：
        /// Language    ：C#
        /// </summary>
        private void InDoorGizmoDraw(IRTECamera camera)
        {
            // Draws the interior grid into the camera's command buffer only when ShowGrid is on.
            var size = m_data.Property.Size;
            // The grid mesh is rebuilt only when the stage size changes, and the grid material is
            // reused across command-buffer refreshes.
            if (m_data.Appearance.Stage.ShowGrid)
            {
                // The cache key is the full stage size; Unity's Vector3 inequality compares with a
                // small tolerance, so tiny float differences do not cause a rebuild.
                var gridKey = new Vector3(size.X, size.Y, size.Z);
                if (m_inGridMesh == null || m_inGridSize != gridKey)
                {
                    // The old mesh is destroyed before being replaced, so resizing does not leave
                    // orphaned meshes behind; Object.Destroy takes effect at the end of the frame.
                    if (m_inGridMesh != null) UnityEngine.Object.Destroy(m_inGridMesh);
                    m_inGridMesh = Appearance.CreateStageGridMeshOfInSide(1, size.X, size.Y, size.Z, 0.01f);
                    m_inGridSize = gridKey;
                }
                var gridMesh = m_inGridMesh;
                // Created once and shared with OutDoorGizmoDraw.
                if (m_gridMat == null) m_gridMat = new Material(Shader.Find("Battlehub/RTHandles/Grid"));
                var mat = m_gridMat;
                // Alpha is forced to 1, so the grid is always drawn opaque whatever the configured
                // colour's alpha.
                var gridColor = (Color)Appearance.Colors.GridColor;
                gridColor.a = 1;
                mat.SetColor("_GridColor", gridColor);
                // Depth test LessEqual and back-face culling let geometry in front hide the grid
                // and skip the grid faces turned away from the camera.
                mat.SetFloat("_ZTest", (int)UnityEngine.Rendering.CompareFunction.LessEqual);
                mat.SetFloat("_Cull", (int)UnityEngine.Rendering.CullMode.Back);
                // The identity matrix draws the mesh in world space at the origin; it does not
                // follow the stage object's transform.
                camera.CommandBuffer.DrawMesh(gridMesh, Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one), mat);
            }
        }

        /// <summary>
        /// Name        ：OutDoorGizmoDraw
        /// Description ：屋外アセットを描画
        /// Inputs      ：無し
        /// References  ：
        /// Language    ：C#
        /// </summary>
        private void OutDoorGizmoDraw(IRTECamera camera)
        {
            // Uses the same fixed 500 height as CreateOutDoor and StageSize, so the cache keys and
            // overlays match the outdoor extent.
            var size = m_data.Property.Size;
            size.Y = 500;
            // The grid is optional, but the wall below is drawn for outdoor stages whatever
            // ShowGrid says.
            if (m_data.Appearance.Stage.ShowGrid)
            {
                var gridKey = new Vector3(size.X, size.Y, size.Z);
                if (m_outGridMesh == null || m_outGridSize != gridKey)
                {
                    if (m_outGridMesh != null) UnityEngine.Object.Destroy(m_outGridMesh);
                    m_outGridMesh = Appearance.CreateStageGridMeshOfOutSide(1, size.X, size.Y, size.Z, 0.01f);
                    m_outGridSize = gridKey;
                }
                var gridMesh = m_outGridMesh;
                if (m_gridMat == null) m_gridMat = new Material(Shader.Find("Battlehub/RTHandles/Grid"));
                var mat = m_gridMat;
                var gridColor = (Color)Appearance.Colors.GridColor;
                gridColor.a = 1;
                mat.SetColor("_GridColor", gridColor);
                mat.SetFloat("_ZTest", (int)UnityEngine.Rendering.CompareFunction.LessEqual);
                mat.SetFloat("_Cull", (int)UnityEngine.Rendering.CullMode.Back);
                camera.CommandBuffer.DrawMesh(gridMesh, Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one), mat);
            }
            // The wall has its own cache key and mesh, independent of the grid's.
            var wallKey = new Vector3(size.X, size.Y, size.Z);
            if (m_wallMesh == null || m_wallSize != wallKey)
            {
                if (m_wallMesh != null) UnityEngine.Object.Destroy(m_wallMesh);
                m_wallMesh = Appearance.CreateStageWallMeshOfOutSide(size.X, size.Y, size.Z);
                m_wallSize = wallKey;
            }
            var wallMesh = m_wallMesh;
            // A separate material from the grid, created once and then reused.
            if (m_wallMat == null) m_wallMat = new Material(Shader.Find("Battlehub/RTHandles/Models/AxisShader"));
            var shader = m_wallMat;
            // White with alpha 0.01 makes the wall nearly invisible. _ZWrite is set to 0 so that,
            // where the shader reads that property, the wall does not hide what lies behind it.
            shader.color = new Color(Color.white.r, Color.white.g, Color.white.b, 0.01f);
            shader.SetFloat("_ZWrite", 0);
            camera.CommandBuffer.DrawMesh(wallMesh, Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one), shader);
        }

        /// <summary>
        /// Name        ：SetProperty
        /// Description ：背景Property情報をセットする
        /// Inputs      ：stageProperty
        /// References  ：
        /// Language    ：C#
        /// </summary>
        public bool SetProperty(IIALib.StageProperty stageProperty)
        {
            // Replaces the whole property block and then reruns the full refresh, so mesh, lights
            // and settings all follow the new values. Always returns true.
            m_data.Property = stageProperty;

            RefreshObject(null);

            return true;
        }

        /// <summary>
        /// Name        ：SetAppearanceStage
        /// Description ：背景Appearance.Stage情報をセットする
        /// Inputs      ：stageInfo
        /// References  ：
        /// Language    ：C#
        /// </summary>
        public bool SetAppearanceStage(IIALib.StageInfo stageInfo)
        {
            // Stage appearance covers grid, origin and wall colour, so the full refresh is needed
            // here too. Always returns true.
            m_data.Appearance.Stage = stageInfo;

            RefreshObject(null);
            return true;
        }

        /// <summary>
        /// Name        ：SetAppearanceBrightness
        /// Description ：背景Appearance.Brightness情報をセットする
        /// Inputs      ：brightness
        /// References  ：
        /// Language    ：C#
        /// </summary>
        public bool SetAppearanceBrightness(IIALib.Brightness brightness)
        {
            // Brightness only affects SetLight, but this still reruns the full refresh, mesh
            // included. Always returns true.
            m_data.Appearance.Brightness = brightness;

            RefreshObject(null);
            return true;
        }
    

        /// <summary>
        /// Name        ：EditModeChange
        /// Description ：モード更新処理
        /// Inputs      ：editMode
        /// References  ：
        /// Language    ：C#
        /// </summary>
        public override void EditModeChange(IIALib.EditModeType editMode)
        {
            // Relights only; the mesh and appearance settings are left as they are.
            base.EditModeChange(editMode);
            SetLight(editMode);
        }

        /// <summary>
        /// Sets global render settings and both stage lights for the stage type; other types change
        /// nothing. The lights must already exist, so RefreshObject has to run before an edit-mode
        /// change.
        /// </summary>
        protected void SetLight(IIALib.EditModeType editMode)
        {
            if (m_data.Property.Type == IIALib.StageTypes.InDoor)
            {
                if (RenderSettings.skybox != null)
                {
                    RenderSettings.skybox.SetFloat("_Exposure", 0.1f);
                }
                RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
                RenderSettings.defaultReflectionMode = UnityEngine.Rendering.DefaultReflectionMode.Custom;
                // Indoors the sun is switched off, leaving the two stage lights as the main light
                // sources.
                RenderSettings.sun.intensity = 0;
                // Custom brightness applies only in Edit mode with BrightenStage on; any other
                // mode falls back to the fixed gray.
                if (m_data.Appearance.Brightness.BrightenStage == true && editMode == IIALib.EditModeType.Edit)
                {
                    var b = m_data.Appearance.Brightness.Intensity;
                    var bColor = m_data.Appearance.Brightness.BrightnessColor;
                    // Ambient light is set to black only in this branch; the gray branch leaves
                    // ambientLight as it was.
                    RenderSettings.ambientLight = Color.black;
                    // Colour channels are divided by 255, as for the wall colour.
                    this.StageLight1.color = new Color(bColor.r / 255, bColor.g / 255, bColor.b / 255);
                    this.StageLight2.color = new Color(bColor.r / 255, bColor.g / 255, bColor.b / 255);
                    this.StageLight1.intensity = b;
                    this.StageLight2.intensity = b;
                    this.StageLight1.enabled = true;
                    this.StageLight2.enabled = true;
                }
                else
                {
                    // Fallback: both lights gray at intensity 0.3 and still enabled.
                    var right = 0.3f;
                    this.StageLight1.color = Color.gray;
                    this.StageLight2.color = Color.gray;
                    this.StageLight1.intensity = right;
                    this.StageLight2.intensity = right;
                    this.StageLight1.enabled = true;
                    this.StageLight2.enabled = true;
                }
            }
            if (m_data.Property.Type == IIALib.StageTypes.OutDoor)
            {
                if (RenderSettings.skybox != null)
                {
                    RenderSettings.skybox.SetFloat("_Exposure", 0.7f);
                }

                // Outdoors, ambient light and reflections come from the skybox, and the sun runs
                // at full intensity.
                RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Skybox;
                RenderSettings.defaultReflectionMode = UnityEngine.Rendering.DefaultReflectionMode.Skybox;
                RenderSettings.sun.intensity = 1;
                if (m_data.Appearance.Brightness.BrightenStage == true && editMode == IIALib.EditModeType.Edit)
                {
                    var b = m_data.Appearance.Brightness.Intensity;
                    var bColor = m_data.Appearance.Brightness.BrightnessColor;
                    // Ambient intensity is zeroed in both outdoor branches, so the skybox
                    // contributes reflections but no ambient light.
                    RenderSettings.ambientIntensity = 0;
                    this.StageLight1.color = new Color(bColor.r / 255, bColor.g / 255, bColor.b / 255);
                    this.StageLight2.color = new Color(bColor.r / 255, bColor.g / 255, bColor.b / 255);
                    this.StageLight1.intensity = b;
                    this.StageLight2.intensity = b;
                    this.StageLight1.enabled = true;
                    this.StageLight2.enabled = true;
                }
                else
                {
                    // Same gray fallback as indoors.
                    var right = 0.3f;
                    RenderSettings.ambientIntensity = 0;
                    this.StageLight1.color = Color.gray;
                    this.StageLight2.color = Color.gray;
                    this.StageLight1.intensity = right;
                    this.StageLight2.intensity = right;
                    this.StageLight1.enabled = true;
                    this.StageLight2.enabled = true;
                }
            }
        }

        /// <summary>
        /// Name        ：RefreshListName
        /// Description ：モデルリストを作成する
        /// Inputs      ：無し
        /// References  ：
        /// Language    ：C#
        /// </summary>
        protected override void RefreshListName()
        {
            //Stageは非表示
        }

        /// <summary>
        /// The stage never shows a list name; the flag is ignored.
        /// </summary>
        public override void ShowListName(bool isShow)
        {
            //Stageは非表示
        }

        /// <summary>
        /// Name        ：RefreshCommandBuffer
        /// Description ：座標系を描画
        /// Inputs      ：camera Rendering outputカメラ
        /// References  ：
        /// Language    ：C#
        /// </summary>
        protected override void RefreshCommandBuffer(IRTECamera camera)
        {
            // Skips drawing when the model or its property block is missing.
            if (m_data == null || m_data.Property == null)
            {
                return;
            }

            // Stage types other than indoor and outdoor draw no overlays.
            switch (m_data.Property.Type)
            {
                case IIALib.StageTypes.InDoor:
                    InDoorGizmoDraw(camera);
                    break;
                case IIALib.StageTypes.OutDoor:
                    OutDoorGizmoDraw(camera);
                    break;
            }
        }
    }
}
