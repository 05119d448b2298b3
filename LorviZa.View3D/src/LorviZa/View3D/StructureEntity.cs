/*
 * Builds the Unity objects for one structure record and keeps them current, taking one of four
 * paths by structure type: imported mesh files, grids of human figures, strokes (which get no
 * model here) and the remaining types, built from a generated mesh. CreateObj builds the model
 * under the entity's game object. RefreshObject rebuilds the mesh, then reapplies material
 * settings, comparing against the last applied rendering mode and base map path to skip reloads.
 * Handle drags go to a per-type prefab helper and regenerate the mesh while scaling. For imports,
 * a select box marks triangles to flip and save.
 */
using Battlehub.RTCommon;
using Battlehub.RTHandles;
using GarvoLio.Data;
using GarvoLio.Enumeration;
using LorviZa.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using static GarvoLio.Data.StructureSettingProperties;
using Debug = UnityEngine.Debug;
using Mesh = UnityEngine.Mesh;
using LorviZa.Service;

namespace LorviZa.View3D
{
    /// <summary>
    /// structure Entity
    /// </summary>
    public class StructureEntity : TransformEntity
    {
        /// <summary>
        /// Vertex, index, UV and normal arrays for the generated-mesh types, taken from the
        /// helper's GetUnityMesh. When the mesh is regenerated, the old arrays are released through
        /// their own Destroy and then replaced. CreatePrefabMesh and UpdatePrefabMesh read them.
        /// </summary>
        private UnityMesh unityMesh = null;
        /// <summary>
        /// Texture made by CreateTexture. When set, CreateUserMesh uses it as the main texture, and
        /// its native pointer backs the sender handle.
        /// </summary>
        private Texture2D texture = null;
        /// <summary>
        /// Coroutine handle that RenderTextureTask clears after stopping itself.
        /// </summary>
        private NewCoroutine renderTask;

        /// <summary>
        /// Pixel size of the texture that CreateTexture allocates, 1920 by 1080.
        /// </summary>
        private int textureWidth = 1920;
        private int textureHeight = 1080;

        /// <summary>
        /// Filter and renderer of the single generated mesh made by CreatePrefabMesh or
        /// CreateUserMesh. UpdatePrefabMesh and the generated-type branch of UpdateProperties work
        /// only through these two, so they must exist before such a refresh.
        /// </summary>
        private MeshFilter meshFilter = null;
        private MeshRenderer meshRenderer = null;
        /// <summary>
        /// Per-mesh metadata keyed by MeshFilter instance ID, passed together with mLMaterials to
        /// CreateStructurePrefabImport. An entry's materialIndex points into mLMaterials, whose
        /// texturePath supplies a fallback base map. Human model loading passes the same two
        /// collections, so both paths share them.
        /// </summary>
        private Dictionary<int, MLMesh> mLInfoMetaDataDic = new Dictionary<int, MLMesh>();
        private List<MLMaterial> mLMaterials = new List<MLMaterial>();
        /// <summary>
        /// Native texture sender handle; IntPtr.Zero means none exists. RenderTextureTask and
        /// Destroy each delete it and reset it to zero, so whichever runs first releases it and the
        /// other skips it.
        /// </summary>
        private IntPtr sender = IntPtr.Zero;

        /// <summary>
        /// Cleared by the import path when loading the model file yields no mesh. Construction
        /// continues regardless, so this flag is the only record of that outcome.
        /// </summary>
        public bool FBXResult = true;

        /// <summary>
        /// Renderers and filters under the model for import and human types, gathered after
        /// construction. UpdateProperties walks meshRenderers, FlipStructureImportMesh edits the
        /// meshes in meshFilters, and Destroy removes every listed component.
        /// </summary>
        private Renderer[] meshRenderers;
        private MeshFilter[] meshFilters;

        private List<BaseEntity> viewContentList;

        /// <summary>
        /// Last base map path and rendering mode applied to the materials. UpdateProperties
        /// compares the current properties with these to decide whether to make a new material or
        /// reload the texture. An empty path stands for no texture applied.
        /// </summary>
        private string oldBaseMapPath;
        private StructureSettingProperties.StructureSettingRenderingMode oldRenderingMode;

        /// <summary>
        /// Keyed by file name, such as standing_man.fbx. A null load result is stored too, so a
        /// missing file is not searched for again.
        /// </summary>
        private Dictionary<string, GameObject> humanDic = new Dictionary<string, GameObject>();    // 人プレハブ保持用

        /// <summary>
        /// Per-type helper that supplies the handle tool list, the generated mesh and drag
        /// reactions. It stays as it was for strokes, and it may be null when the prefab manager
        /// returns none.
        /// </summary>
        private UnityStructurePrefabBase unityStructurePrefab;

        /// <summary>
        /// Box placed by CreateMeshSelectArea and moved by a rect handle. Its local unit cube, ±0.5
        /// on each axis, is the region in which FlipStructureImportMesh flips triangles.
        /// </summary>
        private GameObject meshSelectArea;
        private BaseHandle meshSelectAreaHandle;

        /// <summary>
        /// 型変換アクセサ
        /// </summary>
        private StructureObject m_data
        {
            get
            {
                // This is a direct cast. The constructor only logs a wrong data type, so such data
                // throws InvalidCastException here on first use.
                return (StructureObject)data;
            }
        }

        protected override Dictionary<RuntimeTool, EntityHandleTool> usefulToolList
        {
            get
            {
                // The list comes from the current type helper, so it changes whenever CreateObj or
                // RefreshPrefabMesh replaces that helper. Without a helper, a new empty dictionary
                // is made on every read.
                if (unityStructurePrefab != null)
                {
                    return unityStructurePrefab.usefulToolList;
                }
                else
                {
                    return new Dictionary<RuntimeTool, EntityHandleTool>();       // 該当なしの場合は空の返却しています処理
                }
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data"></param>
        public StructureEntity(BaseObject data) : base(data)
        {
            // Only logs. Construction still completes, and the mismatch surfaces later through
            // m_data.
            if (!(data is StructureObject))
            {
                UnityEngine.Debug.LogError("data type is not type of StructureObject");
            }
        }

        /// <summary>
        /// 構造物初期化
        /// </summary>
        public override void Init()
        {
            base.Init();

            // 人の場合はレンダラーコンポーネントをセット
            // 家具はStructurePrefab → importするとレンダラーコンポーネントが
            // objectの子に作られてしまう、かつ出来上がる時間が追えないので
            if (m_data.StructureType == StructureTypes.Human)
            {
                // GetComponent reads only _model's own components, not its children's. For humans
                // that is the transparent box renderer that CreateObj adds to _model itself, so
                // m_renderer refers to the group's bounding box rather than to the figures. If no
                // renderer is on _model, the element is null.
                m_renderer = new Renderer[1];
                m_renderer[0] = this._model.GetComponent<Renderer>();
            }
        }

        /// <summary>
        /// 構造物作成
        /// </summary>
        /// <param name="callback"></param>
        public override void CreateObj(System.Action<object> callback)
        {
            // Everything below, callback included, runs only if _gameObject is non-null after the
            // base call.
            base.CreateObj(callback);

            if (_gameObject != null)
            {
                // Cleared so that mesh data from an earlier build is not reused; only the
                // generated-mesh branch sets it again.
                unityMesh = null;

                // A transparent mode at alpha 255 is stored as Opaque before any material is
                // chosen from the properties. RefreshObject applies the same rule, so building and
                // refreshing agree.
                if (m_data.StructurePropertiesPrefab.RenderingModeSelectIndex == StructureSettingProperties.StructureSettingRenderingMode.Transparent &&
                    m_data.StructurePropertiesPrefab.Alpha == 255)
                {
                    m_data.StructurePropertiesPrefab.RenderingModeSelectIndex = StructureSettingProperties.StructureSettingRenderingMode.Opaque;
                }

                if (m_data.StructureType == StructureTypes.Import)
                {
                    var importInfo = m_data.StructurePrefab as StructureImport;

                    MeshLoadService meshLoadService = new MeshLoadService();
                    // A null result, a null mesh list or an empty list clears FBXResult below, but
                    // every step after it still runs with that result.
                    var meshResult = meshLoadService.LoadFile(importInfo.ModelFilePath, "");

                    if (meshResult == null || meshResult.mesh == null || meshResult.mesh.Count <= 0)
                    {
                        FBXResult = false;
                    }

                    // The comparison ignores case, so both model.fbx and MODEL.FBX pass true, and
                    // any other extension passes false. The metadata dictionary and material list
                    // are handed over here and read back later by filter instance ID.
                    if (Path.GetExtension(importInfo.ModelFilePath).Equals(".fbx", StringComparison.OrdinalIgnoreCase))
                    {
                        _model = StructurePrefabManager.Instance.CreateStructurePrefabImport(meshResult, true, mLInfoMetaDataDic, mLMaterials);
                    }
                    else
                    {
                        _model = StructurePrefabManager.Instance.CreateStructurePrefabImport(meshResult, false, mLInfoMetaDataDic, mLMaterials);
                    }

                    // Attached with zero local offset and no rotation, so the imported model sits
                    // exactly at the entity's origin.
                    _model.transform.SetParent(_gameObject.transform);
                    _model.transform.localRotation = Quaternion.identity;
                    _model.transform.localPosition = Vector3.zero;

                    var properties = m_data.StructurePropertiesPrefab;
                    // The import helper is created whether or not properties exist, so the tool
                    // list is available even without material settings.
                    unityStructurePrefab = new UnityStructureImport();

                    if (properties != null)
                    {
                        // Stored in fields so that UpdateProperties, FlipStructureImportMesh and
                        // Destroy can reuse them without searching again.
                        meshRenderers = _model.GetComponentsInChildren<MeshRenderer>();
                        meshFilters = _model.GetComponentsInChildren<MeshFilter>();
                        foreach (Renderer rendererObj in meshRenderers)
                        {
                            if (rendererObj)
                            {
                                // Each renderer gets its own material instance. The mode is
                                // recorded so UpdateProperties can detect a later change.
                                rendererObj.material = GetLitShaderSurfaceType(properties.RenderingModeSelectIndex);
                                oldRenderingMode = properties.RenderingModeSelectIndex;

                                Texture2D texture2D = null;
                                MeshFilter meshFilter = rendererObj.gameObject.GetComponent<MeshFilter>();
                                // Texture fallback: when no base map is set, the texture of the
                                // material this filter maps to is adopted if its file exists. This
                                // writes IsEnabledBaseMap and BaseMapPath into the shared
                                // properties. For every later renderer in the loop the path is
                                // then no longer empty, so the lookup is skipped and that first
                                // texture is used for all of them.
                                if (string.IsNullOrEmpty(properties.BaseMapPath))
                                {
                                    if (mLMaterials != null)
                                    {
                                        if (mLMaterials.Count > 0)
                                        {
                                            if (mLInfoMetaDataDic.ContainsKey(meshFilter.GetInstanceID()))
                                            {
                                                int index = mLInfoMetaDataDic[meshFilter.GetInstanceID()].materialIndex;
                                                // An index at or past the material count skips the
                                                // fallback.
                                                if (index < mLMaterials.Count)
                                                {
                                                    string path = mLMaterials[index].texturePath;
                                                    if (File.Exists(path))
                                                    {
                                                        properties.IsEnabledBaseMap = true;
                                                        properties.BaseMapPath = path;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // The image is loaded separately for each renderer. The applied
                                // path is remembered for the change check in UpdateProperties, and
                                // stays empty when no base map is used.
                                if (properties.IsEnabledBaseMap)
                                {
                                    texture2D = Tools.Instance.LoadImageFromPath(properties.BaseMapPath);
                                    oldBaseMapPath = properties.BaseMapPath;
                                }
                                else
                                {
                                    texture2D = null;
                                    oldBaseMapPath = string.Empty;
                                }

                                // Channels are divided by 255 before reaching the shader, so a
                                // stored 255 becomes 1.
                                rendererObj.material.SetColor("_BaseColor", new Color(properties.Color.r / 255, properties.Color.g / 255, properties.Color.b / 255, properties.Alpha / 255));
                                rendererObj.material.SetFloat("_Metallic", properties.Metalic);
                                rendererObj.material.SetFloat("_Smoothness", properties.Smoothness);
                                rendererObj.material.SetTextureScale("_BaseMap", new Vector2(properties.TilingX, properties.TilingY));
                                rendererObj.material.SetTexture("_BaseMap", texture2D);

                                // Each renderer's own object gets a MeshCollider.
                                rendererObj.gameObject.AddComponent<MeshCollider>();
                            }
                        }
                    }
                }
                else if (m_data.StructureType == StructureTypes.Human)
                {
                    // The human record gives the grid size and the figure kind, which picks the
                    // model file.
                    var humanInfo = m_data.StructurePrefab as StructureHuman;

                    unityStructurePrefab = new UnityStructureHuman();

                    StructureProperties properties = m_data.StructurePropertiesPrefab;

                    // Any earlier model and its children are destroyed before the group is
                    // rebuilt. Unity defers these destructions to the end of the frame.
                    if (_model != null)
                    {
                        for (int i = 0; i < _model.transform.childCount; i++)
                        {
                            GameObject.Destroy(_model.transform.GetChild(i).gameObject);
                        }
                        GameObject.Destroy(_model);
                    }

                    // create prefab
                    _model = new GameObject("hm" + m_data.ObjId);
                    // Figures are laid out row by row: index i goes to column i % Columns and row
                    // i / Columns. With Rows or Columns at 0 the count is zero, so no figure is
                    // made and the modulo by zero is never reached.
                    int humanCount = humanInfo.Rows * humanInfo.Columns;
                    Vector3 baseVector3 = new Vector3(0.5f, 1.8f, 0.4f);    // 人の幅・高さ・奥行き
                    float margin = 0.5f;

                    for (int i = 0; i < humanCount; i++)
                    {
                        int cIndex = i % humanInfo.Columns;
                        int rIndex = i / humanInfo.Columns;

                        // Columns are width plus margin apart (1.0) along +x, and rows are depth
                        // plus margin apart (0.9) along −z. Example with 3 columns: i = 4 gives
                        // column 1, row 1, at position (1.0, 0, −0.9). The height term is
                        // overwritten with 0 below, so every figure stands on the group's base.
                        Vector3 targetPos = new Vector3((baseVector3.x + margin) * cIndex, baseVector3.y * 0.5f, -1 * (baseVector3.z + margin * 1) * rIndex);

                        GameObject instantObj = null;
                        // Templates come from the per-file cache. When no model can be loaded, an
                        // empty object named humanError takes the figure's slot, so the grid
                        // positions are kept.
                        GameObject prefabObj = GetHumanPrefabObj(humanInfo);
                        if (prefabObj == null)
                        {
                            instantObj = new GameObject("humanError");
                        }
                        else
                        {
                            // Templates from GetHumanModel are stored inactive, so each copy is
                            // activated right after instantiation.
                            instantObj = GameObject.Instantiate(prefabObj);
                        }
                        instantObj.SetActive(true);
                        instantObj.transform.SetParent(_model.transform);
                        targetPos.y = 0f;
                        instantObj.transform.localPosition = targetPos;
                        instantObj.transform.localRotation = Quaternion.identity;
                    }

                    // Bounds start at the root's position with zero size, so the root's origin is
                    // always inside the box. _model is new and not yet parented, so it sits at the
                    // world origin with no rotation or scale. The world-space renderer bounds
                    // therefore match its local frame, and the box built from them stays correct
                    // once _model is attached below.
                    var bounds = new Bounds(_model.transform.position, Vector3.zero);
                    meshRenderers = _model.GetComponentsInChildren<MeshRenderer>();

                    Vector3 boundsSize = Vector3.zero;
                    Vector3 difForObjOwnCenter = Vector3.zero;
                    // Without renderers, for instance when every figure is a placeholder, size and
                    // offset stay zero and the box below collapses to a point.
                    if (meshRenderers != null && meshRenderers.Length > 0)
                    {
                        foreach (var targetBounds in meshRenderers)
                        {
                            bounds.Encapsulate(targetBounds.bounds);
                        }
                        difForObjOwnCenter = (bounds.center - _model.transform.position);   // _modelのセンターはobject(_model)のセンター群の平均値
                        boundsSize = bounds.size;
                    }

                    if (properties != null)
                    {
                        meshRenderers = _model.GetComponentsInChildren<MeshRenderer>();
                        meshFilters = _model.GetComponentsInChildren<MeshFilter>();
                        // Uses the same material steps as the import path: every figure's renderer
                        // gets its own material, the shared texture fallback, color, metal,
                        // smoothness, tiling and a MeshCollider. The fallback here reads the
                        // metadata that the human model load stored.
                        foreach (Renderer rendererObj in meshRenderers)
                        {
                            if (rendererObj)
                            {
                                // 構造物の設定勝手設定
                                rendererObj.material = GetLitShaderSurfaceType(properties.RenderingModeSelectIndex);
                                oldRenderingMode = properties.RenderingModeSelectIndex;

                                Texture2D texture2D = null;
                                MeshFilter meshFilter = rendererObj.gameObject.GetComponent<MeshFilter>();
                                if (string.IsNullOrEmpty(properties.BaseMapPath))
                                {
                                    if (mLMaterials != null)
                                    {
                                        if (mLMaterials.Count > 0)
                                        {
                                            if (mLInfoMetaDataDic.ContainsKey(meshFilter.GetInstanceID()))
                                            {
                                                int index = mLInfoMetaDataDic[meshFilter.GetInstanceID()].materialIndex;
                                                if (index < mLMaterials.Count)
                                                {
                                                    string path = mLMaterials[index].texturePath;
                                                    if (File.Exists(path))
                                                    {
                                                        properties.IsEnabledBaseMap = true;
                                                        properties.BaseMapPath = path;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                if (properties.IsEnabledBaseMap)
                                {
                                    texture2D = Tools.Instance.LoadImageFromPath(properties.BaseMapPath);
                                    oldBaseMapPath = properties.BaseMapPath;
                                }
                                else
                                {
                                    texture2D = null;
                                    oldBaseMapPath = string.Empty;
                                }

                                rendererObj.material.SetColor("_BaseColor", new Color(properties.Color.r / 255, properties.Color.g / 255, properties.Color.b / 255, properties.Alpha / 255));
                                rendererObj.material.SetFloat("_Metallic", properties.Metalic);
                                rendererObj.material.SetFloat("_Smoothness", properties.Smoothness);
                                rendererObj.material.SetTextureScale("_BaseMap", new Vector2(properties.TilingX, properties.TilingY));
                                rendererObj.material.SetTexture("_BaseMap", texture2D);

                                rendererObj.gameObject.AddComponent<MeshCollider>();
                            }
                        }
                    }

                    {// 人数分のsize情報を持った構造物
                        // 頂点 情報
                        Mesh mesh = new Mesh();
                        // 描画するメッシュ
                        _model.AddComponent<MeshFilter>().mesh = mesh;
                        // 描画設定
                        var meshRenderer = _model.AddComponent<MeshRenderer>();
                        {
                            /// 頂点座標
                            Vector3[] vertices = new Vector3[]
                            {
                            difForObjOwnCenter + new Vector3(-boundsSize.x / 2, -boundsSize.y / 2, -boundsSize.z / 2),
                            difForObjOwnCenter + new Vector3(boundsSize.x / 2, -boundsSize.y / 2, -boundsSize.z / 2),
                            difForObjOwnCenter + new Vector3(boundsSize.x / 2, -boundsSize.y / 2, boundsSize.z / 2),
                            difForObjOwnCenter + new Vector3(-boundsSize.x / 2, -boundsSize.y / 2, boundsSize.z / 2),
                            difForObjOwnCenter + new Vector3(-boundsSize.x / 2, boundsSize.y / 2, -boundsSize.z / 2),
                            difForObjOwnCenter + new Vector3(boundsSize.x / 2, boundsSize.y / 2, -boundsSize.z / 2),
                            difForObjOwnCenter + new Vector3(boundsSize.x / 2, boundsSize.y / 2, boundsSize.z / 2),
                            difForObjOwnCenter + new Vector3(-boundsSize.x / 2, boundsSize.y / 2, boundsSize.z / 2),
                            };
                            {
                                /// 三角形の頂点を指定
                                int[] triangles = {
                        0, 2, 1, // 底
                        0, 3, 2,
                        4, 5, 6, // 上
                        4, 6, 7,
                        3, 6, 2, // 前
                        3, 7, 6,
                        0, 1, 5, // 奥
                        0, 5, 4,
                        0, 7, 3, // 左
                        0, 4, 7,
                        1, 2, 6, // 右
                        1, 6, 5,
                        };

                                // The eight corners form an axis-aligned box around the offset
                                // from the root, indexed bottom 0–3 and top 4–7, with twelve
                                // triangles covering the six faces. Example: size (2.0, 1.8, 1.3)
                                // and offset (0.5, 0.9, −0.45) put corner 0 at (−0.5, 0, −1.1).
                                mesh.vertices = vertices;
                                mesh.triangles = triangles;
                                mesh.RecalculateNormals();
                                mesh.RecalculateBounds(); // カメラや照明計算を正しくおこなうために境界情報を再計算

                                // 透明化素材を張る
                                meshRenderer.material = new Material(Resources.Load<UnityEngine.Material>("TransparentMaterial2"));
                                // A base color with alpha 0 keeps the box invisible while its mesh
                                // still spans the whole group.
                                meshRenderer.material.SetColor("_BaseColor", new Color(0, 0, 0, 0));
                                // Attached only now, after the box was computed in the root's own
                                // frame. The zero offset, identity rotation and unit scale keep
                                // that frame aligned with the entity.
                                _model.transform.SetParent(this.gameObject.transform);
                                _model.transform.localPosition = Vector3.zero;  // 相対座標で零
                                _model.transform.localRotation = Quaternion.identity;   // 回転させない
                                _model.transform.localScale = new Vector3(1, 1, 1); // サイズも調整
                            }
                        }
                    }
                }
                else if (m_data.StructureType != StructureTypes.Stroke)
                {   // 図形、家具の場合の作図処理
                    // The whole record goes to the prefab manager, which returns the type helper
                    // or null. A mesh is made only with a helper; CreatePrefabMesh then builds
                    // _model, its material and its collider.
                    unityStructurePrefab = StructurePrefabManager.Instance.CreateStructurePrefab(m_data);

                    if (unityStructurePrefab != null)
                    {
                        unityMesh = unityStructurePrefab.GetUnityMesh();
                        CreatePrefabMesh();
                    }
                    // CreatePrefabMesh creates _model without a name, so the name is given here.
                    _model.name = "model";
                }

                // Attached under the parent entity's object when there is one.
                if (Parent != null)
                {
                    _gameObject.transform.SetParent(Parent.gameObject.transform);
                }

                // LayerMask.NameToLayer returns −1 when no layer has that name.
                SetLayer(LayerMask.NameToLayer("IIAScene"));

                // コールバック返却
                if (callback != null)
                {
                    // The callback receives the entity's root object, not _model.
                    callback(_gameObject);
                }

            }
        }


        /// <summary>
        /// 構造物の更新
        /// </summary>
        protected override void RefreshObject(BaseObject data = null)
        {
            base.RefreshObject(data);

            // Same normalization as in CreateObj, done before any material is chosen again.
            if (m_data.StructurePropertiesPrefab.RenderingModeSelectIndex == StructureSettingProperties.StructureSettingRenderingMode.Transparent &&
                m_data.StructurePropertiesPrefab.Alpha == 255)
            {
                m_data.StructurePropertiesPrefab.RenderingModeSelectIndex = StructureSettingProperties.StructureSettingRenderingMode.Opaque;
            }

            // Mesh first, then properties. UpdateProperties works on the renderers the mesh step
            // leaves in place, and for humans the mesh step has already applied every material
            // value.
            RefreshPrefabMesh();
            RefreshProperties();
        }

        /// <summary>
        /// Prefabメッシュ更新
        /// </summary>
        private void RefreshPrefabMesh()
        {
            // Imports keep their loaded mesh here, so only their materials change on refresh.
            // Humans are rebuilt entirely, and the remaining non-stroke types regenerate their
            // mesh data.
            if (m_data.StructureType != StructureTypes.Import)
            {
                if (m_data.StructureType == StructureTypes.Human)
                {
                    var humanInfo = m_data.StructurePrefab as StructureHuman;

                    // Repeats the human construction from CreateObj. The figure grid, the material
                    // setup and the invisible bounding box are rebuilt from scratch, so changes to
                    // rows, columns or figure kind are picked up.
                    unityStructurePrefab = new UnityStructureHuman();

                    StructureProperties properties = m_data.StructurePropertiesPrefab;

                    if (_model != null)
                    {
                        for (int i = 0; i < _model.transform.childCount; i++)
                        {
                            GameObject.Destroy(_model.transform.GetChild(i).gameObject);
                        }
                        GameObject.Destroy(_model);
                    }

                    // create prefab
                    _model = new GameObject("hm" + m_data.ObjId);
                    int humanCount = humanInfo.Rows * humanInfo.Columns;
                    Vector3 baseVector3 = new Vector3(0.5f, 1.8f, 0.4f);    // 人の幅・高さ・奥行き
                    float margin = 0.5f;

                    for (int i = 0; i < humanCount; i++)
                    {
                        int cIndex = i % humanInfo.Columns;
                        int rIndex = i / humanInfo.Columns;

                        Vector3 targetPos = new Vector3((baseVector3.x + margin) * cIndex, baseVector3.y * 0.5f, -1 * (baseVector3.z + margin * 1) * rIndex);

                        GameObject instantObj = null;
                        GameObject prefabObj = GetHumanPrefabObj(humanInfo);
                        if (prefabObj == null)
                        {
                            instantObj = new GameObject("humanError");
                        }
                        else
                        {
                            instantObj = GameObject.Instantiate(prefabObj);
                        }

                        instantObj.SetActive(true);

                        targetPos.y = 0f;
                        instantObj.transform.SetParent(_model.transform);
                        instantObj.transform.localPosition = targetPos;
                        instantObj.transform.localRotation = Quaternion.identity;
                    }

                    // As in CreateObj, _model is new and still at the world origin, so world
                    // bounds equal its local frame.
                    var bounds = new Bounds(_model.transform.position, Vector3.zero);
                    meshRenderers = _model.GetComponentsInChildren<MeshRenderer>();

                    Vector3 boundsSize = Vector3.zero;
                    Vector3 difForObjOwnCenter = Vector3.zero;
                    if (meshRenderers != null && meshRenderers.Length > 0)
                    {
                        foreach (var targetBounds in meshRenderers)
                        {
                            bounds.Encapsulate(targetBounds.bounds);
                        }
                        difForObjOwnCenter = (bounds.center - _model.transform.position);   // _modelのセンターはobject(_model)のセンター群の平均値
                        boundsSize = bounds.size;
                    }

                    if (properties != null)
                    {
                        meshRenderers = _model.GetComponentsInChildren<MeshRenderer>();
                        meshFilters = _model.GetComponentsInChildren<MeshFilter>();
                        foreach (Renderer rendererObj in meshRenderers)
                        {
                            if (rendererObj)
                            {
                                // 構造物の設定勝手設定
                                rendererObj.material = GetLitShaderSurfaceType(properties.RenderingModeSelectIndex);
                                oldRenderingMode = properties.RenderingModeSelectIndex;

                                Texture2D texture2D = null;
                                MeshFilter meshFilter = rendererObj.gameObject.GetComponent<MeshFilter>();
                                if (string.IsNullOrEmpty(properties.BaseMapPath))
                                {
                                    if (mLMaterials != null)
                                    {
                                        if (mLMaterials.Count > 0)
                                        {
                                            if (mLInfoMetaDataDic.ContainsKey(meshFilter.GetInstanceID()))
                                            {
                                                int index = mLInfoMetaDataDic[meshFilter.GetInstanceID()].materialIndex;
                                                if (index < mLMaterials.Count)
                                                {
                                                    string path = mLMaterials[index].texturePath;
                                                    if (File.Exists(path))
                                                    {
                                                        properties.IsEnabledBaseMap = true;
                                                        properties.BaseMapPath = path;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                if (properties.IsEnabledBaseMap)
                                {
                                    texture2D = Tools.Instance.LoadImageFromPath(properties.BaseMapPath);
                                    oldBaseMapPath = properties.BaseMapPath;
                                }
                                else
                                {
                                    texture2D = null;
                                    oldBaseMapPath = string.Empty;
                                }

                                rendererObj.material.SetColor("_BaseColor", new Color(properties.Color.r / 255, properties.Color.g / 255, properties.Color.b / 255, properties.Alpha / 255));
                                rendererObj.material.SetFloat("_Metallic", properties.Metalic);
                                rendererObj.material.SetFloat("_Smoothness", properties.Smoothness);
                                rendererObj.material.SetTextureScale("_BaseMap", new Vector2(properties.TilingX, properties.TilingY));
                                rendererObj.material.SetTexture("_BaseMap", texture2D);

                                rendererObj.gameObject.AddComponent<MeshCollider>();
                            }
                        }
                    }

                    {// 人数分のsize情報を持った構造物
                        // 頂点 情報
                        Mesh mesh = new Mesh();
                        // 描画するメッシュ
                        _model.AddComponent<MeshFilter>().mesh = mesh;
                        // 描画設定
                        _model.AddComponent<MeshRenderer>();
                        {
                            /// 頂点座標
                            Vector3[] vertices = new Vector3[]
                            {
                        difForObjOwnCenter + new Vector3(-boundsSize.x / 2, -boundsSize.y / 2, -boundsSize.z / 2),
                        difForObjOwnCenter + new Vector3(boundsSize.x / 2, -boundsSize.y / 2, -boundsSize.z / 2),
                        difForObjOwnCenter + new Vector3(boundsSize.x / 2, -boundsSize.y / 2, boundsSize.z / 2),
                        difForObjOwnCenter + new Vector3(-boundsSize.x / 2, -boundsSize.y / 2, boundsSize.z / 2),
                        difForObjOwnCenter + new Vector3(-boundsSize.x / 2, boundsSize.y / 2, -boundsSize.z / 2),
                        difForObjOwnCenter + new Vector3(boundsSize.x / 2, boundsSize.y / 2, -boundsSize.z / 2),
                        difForObjOwnCenter + new Vector3(boundsSize.x / 2, boundsSize.y / 2, boundsSize.z / 2),
                        difForObjOwnCenter + new Vector3(-boundsSize.x / 2, boundsSize.y / 2, boundsSize.z / 2),
                            };
                            {
                                /// 三角形の頂点を指定
                                int[] triangles = {
                    0, 2, 1, // 底
                    0, 3, 2,
                    4, 5, 6, // 上
                    4, 6, 7,
                    3, 6, 2, // 前
                    3, 7, 6,
                    0, 1, 5, // 奥
                    0, 5, 4,
                    0, 7, 3, // 左
                    0, 4, 7,
                    1, 2, 6, // 右
                    1, 6, 5,
                    };

                                mesh.vertices = vertices;
                                mesh.triangles = triangles;
                                mesh.RecalculateNormals();
                                mesh.RecalculateBounds(); // カメラや照明計算を正しくおこなうために境界情報を再計算

                                // 透明化素材を張る
                                m_renderer = new Renderer[1];
                                // Unlike CreateObj, this path also points m_renderer at the new
                                // box renderer, because the one it referred to was destroyed with
                                // the previous model.
                                m_renderer[0] = _model.GetComponent<Renderer>();
                                m_renderer[0].material = new Material(Resources.Load<UnityEngine.Material>("TransparentMaterial2"));
                                m_renderer[0].material.SetColor("_BaseColor", new Color(0, 0, 0, 0));
                                _model.transform.SetParent(this.gameObject.transform);
                                _model.transform.localPosition = Vector3.zero;  // 相対座標で零
                                _model.transform.localRotation = Quaternion.identity;   // 回転させない
                                _model.transform.localScale = new Vector3(1, 1, 1); // サイズも調整
                            }
                        }
                    }
                }
                else if (m_data.StructureType != StructureTypes.Stroke)
                {
                    // 図形・家具の場合
                    if (unityMesh != null)
                    {
                        // The old mesh data is released before the helper is replaced.
                        unityMesh.Destroy();
                    }

                    // Only the prefab data is passed here, whereas CreateObj passes the whole
                    // record.
                    unityStructurePrefab = StructurePrefabManager.Instance.CreateStructurePrefab(m_data.StructurePrefab);
                    if (unityStructurePrefab != null)
                    {
                        unityMesh = unityStructurePrefab.GetUnityMesh();
                        // Rewrites the existing mesh in place, so meshFilter and _model from
                        // CreatePrefabMesh must already exist.
                        UpdatePrefabMesh();
                    }
                }
            }
        }
        /// <summary>
        /// Wraps UpdateProperties as the second step of RefreshObject.
        /// </summary>
        private void RefreshProperties()
        {
            UpdateProperties();
        }

        /// <summary>
        /// Stores the prefab data and rebuilds. With null, the data is still set to null, but no
        /// refresh runs and false is returned.
        /// </summary>
        public bool UpdatePrefabUnityMesh(StructurePrefabBase prefabBase)
        {
            m_data.StructurePrefab = prefabBase;

            if (prefabBase != null)
            {
                RefreshObject();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Follows the same pattern for properties. The cast throws if a non-null argument is not
        /// StructureProperties, and null is stored without a refresh.
        /// </summary>
        public bool UpdateProperties(StructurePrefabBase preProperties)
        {
            m_data.StructurePropertiesPrefab = (StructureProperties)preProperties;

            if (preProperties != null)
            {
                RefreshObject();

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// テクスチャ表示タスク
        /// </summary>
        /// <returns></returns>
        private IEnumerator RenderTextureTask()
        {
            // Polls until the native sender reports a frame. Each pass waits for the end of a
            // frame and then 0.04 seconds, so there are at most about 25 checks per second.
            while (true)
            {
                // フレーム処理待機
                yield return new WaitForEndOfFrame();

                // Pluginへレンダリング指示
                if (this.sender != IntPtr.Zero && UnityCommunicationNativeManager.Instance.GetTextureSenderStatus(this.sender))
                {
                    // Queues the plugin's update routine on the render thread with event ID 0. The
                    // sender's status is then cleared and the sender is deleted, so this happens
                    // once per sender.
                    GL.IssuePluginEvent(UnityCommunicationNativeManager.Instance.UpdateTextureImage(), 0);
                    UnityCommunicationNativeManager.Instance.SetTextureSenderStatus(this.sender, false);
                    UnityCommunicationNativeManager.Instance.DeleteTextureSender(sender);
                    this.sender = IntPtr.Zero;

                    // タスク終了
                    if (Tools.Instance != null)
                    {
                        // Stops this coroutine through the tool's runner and drops the handle.
                        // Without a Tools instance the loop keeps polling, but with the sender at
                        // zero it never passes the check again.
                        Tools.Instance.StopCoroutine(this, this.renderTask);
                        this.renderTask = null;
                    }
                }

                yield return new WaitForSeconds(0.04f);
            }
        }

        /// <summary>
        /// 構造物作成
        /// </summary>
        public void CreateStructure()
        {
            // インスタンス前にチェック
            if (m_data != null && m_data.ShapeInfo != null && _model == null)
            {
            }
        }

        /// <summary>
        /// テクスチャ作成
        /// </summary>
        private void CreateTexture()
        {
            // テクスチャ作成
            this.texture = new Texture2D(this.textureWidth, this.textureHeight, TextureFormat.BGRA32, false)
            {
                filterMode = FilterMode.Bilinear
            };

            // Apply uploads the texture so it has a GPU resource before its native pointer is
            // read.
            this.texture.Apply();

            // The handle stays in sender until RenderTextureTask or Destroy deletes it.
            this.sender = UnityCommunicationNativeManager.Instance.CreateTextureSender(texture.GetNativeTexturePtr());
        }

        /// <summary>
        /// IIAメッシュ情報をunityメッシュ情報に変換
        /// </summary>
        /// <returns></returns>
        private void ConverIIAMeshToUnityMesh(ShapeInformation shape)
        {
            Vector2[] uv = null;
            Vector3[] vertices = null;
            int[] triangles = null;

            // Null or empty lists return early and leave unityMesh unchanged, so any previous mesh
            // data stays in use.
            if (shape.VertexMapList == null || shape.VertexList == null || shape.VertexBuffer == null)
            {
                return;
            }

            if (shape.VertexBuffer.Count <= 0 ||
                shape.VertexMapList.Count <= 0 ||
                shape.VertexList.Count <= 0)
            {
                return;
            }

            // UVs and vertices are both sized from VertexMapList, so VertexList must hold at least
            // that many entries. Indices come from VertexBuffer.
            uv = new Vector2[shape.VertexMapList.Count];
            vertices = new Vector3[shape.VertexMapList.Count];
            triangles = new int[shape.VertexBuffer.Count];

            // One loop over the longest array fills each array while the index is in range.
            // Example: 4 map entries and 6 buffer entries give 6 passes, filling UVs and vertices
            // on passes 0–3 and indices on all 6.
            int cnt = Math.Max(uv.Length, triangles.Length);
            cnt = Math.Max(cnt, vertices.Length);

            for (int i = 0; i < cnt; i++)
            {
                if (i < uv.Length)
                {
                    uv[i] = new Vector2(shape.VertexMapList[i].X, shape.VertexMapList[i].Y);
                }

                if (i < vertices.Length)
                {
                    vertices[i] = new Vector3(shape.VertexList[i].X, shape.VertexList[i].Y, shape.VertexList[i].Z);
                }

                if (i < triangles.Length)
                {
                    triangles[i] = shape.VertexBuffer[i];
                }
            }

            // Normals are left unset, so mesh building recalculates them from the triangles.
            this.unityMesh = new UnityMesh();
            this.unityMesh.inds = triangles;
            this.unityMesh.uvs = uv;
            this.unityMesh.verts = vertices;
        }

        /// <summary>
        /// Prefabメッシュ更新
        /// </summary>
        private void UpdatePrefabMesh()
        {
            // Clearing first removes the old triangles, so the new vertex set never meets indices
            // that point past it. Vertices are set before triangles for the same reason.
            meshFilter.mesh.Clear();

            if (this.unityMesh.verts != null && this.unityMesh.verts.Length > 0)
            {
                meshFilter.mesh.SetVertices(this.unityMesh.verts);
            }

            if (this.unityMesh.inds != null && this.unityMesh.inds.Length > 0)
            {
                meshFilter.mesh.SetTriangles(this.unityMesh.inds, 0);
            }

            if (this.unityMesh.uvs != null && this.unityMesh.uvs.Length > 0)
            {
                meshFilter.mesh.SetUVs(0, this.unityMesh.uvs);
            }

            // Supplied normals are used as given; otherwise they are computed from the triangles.
            if (this.unityMesh.nors != null && this.unityMesh.nors.Length > 0)
            {
                meshFilter.mesh.SetNormals(this.unityMesh.nors);
            }
            else
            {
                meshFilter.mesh.RecalculateNormals();
            }

            // モデルにMeshColliderがいるか判断
            MeshCollider meshCollider = _model.GetComponent<MeshCollider>();

            if (meshCollider != null)
            {
                // DestroyImmediate removes the old collider now rather than at frame end, so the
                // model never carries two colliders.
                GameObject.DestroyImmediate(meshCollider);
            }

            // A collider is added only for more than three vertices. A single triangle or an empty
            // mesh gets none, while a quad with four vertices gets one.
            if (meshFilter.mesh.vertices.Length > 3)
            {
                _model.AddComponent(typeof(MeshCollider));
            }
        }

        /// <summary>
        /// 情報更新
        /// </summary>
        private void UpdateProperties()
        {
            // Null properties change nothing.
            StructureProperties properties = m_data.StructurePropertiesPrefab;

            if (properties != null)
            {
                if (m_data.StructureType == StructureTypes.Import)
                {
                    if (meshRenderers != null)
                    {
                        // Both flags are computed before the loop because the first renderer
                        // updates oldRenderingMode and oldBaseMapPath. Checking inside the loop
                        // would skip every later renderer.
                        bool renderingModeChanged = oldRenderingMode != properties.RenderingModeSelectIndex;
                        bool baseMapPathChanged = oldBaseMapPath != properties.BaseMapPath;
                        foreach (Renderer rendererObj in meshRenderers)
                        {
                            if (rendererObj)
                            {
                                // 構造物の設定勝手設定
                                if (renderingModeChanged)
                                {
                                    // A new material loses the old texture, so the base map is
                                    // reapplied whenever the mode changes, even if the path is
                                    // unchanged. Example: switching Opaque to Transparent reloads
                                    // the same image for every renderer, while a color-only change
                                    // reloads none.
                                    rendererObj.material = GetLitShaderSurfaceType(properties.RenderingModeSelectIndex);
                                    oldRenderingMode = properties.RenderingModeSelectIndex;

                                    if (properties.IsEnabledBaseMap)
                                    {
                                        Texture2D texture2D = Tools.Instance.LoadImageFromPath(properties.BaseMapPath);
                                        rendererObj.material.SetTexture("_BaseMap", texture2D);
                                    }
                                    else
                                    {
                                        rendererObj.material.SetTexture("_BaseMap", null);
                                    }
                                    oldBaseMapPath = properties.IsEnabledBaseMap == true ? properties.BaseMapPath : string.Empty;
                                }
                                else
                                {
                                    // With the mode unchanged, the texture is reloaded only when
                                    // the path differs. Disabling the base map always clears it.
                                    if (properties.IsEnabledBaseMap)
                                    {
                                        if (baseMapPathChanged)
                                        {
                                            Texture2D texture2D = Tools.Instance.LoadImageFromPath(properties.BaseMapPath);
                                            rendererObj.material.SetTexture("_BaseMap", texture2D);
                                            oldBaseMapPath = properties.BaseMapPath;
                                        }
                                    }
                                    else
                                    {
                                        Texture2D texture2D = null;
                                        rendererObj.material.SetTexture("_BaseMap", texture2D);
                                        oldBaseMapPath = string.Empty;
                                    }
                                }

                                // Color, metal, smoothness and tiling are pushed on every call,
                                // whatever changed.
                                rendererObj.material.SetColor("_BaseColor", new Color(properties.Color.r / 255, properties.Color.g / 255, properties.Color.b / 255, properties.Alpha / 255));
                                rendererObj.material.SetFloat("_Metallic", properties.Metalic);
                                rendererObj.material.SetFloat("_Smoothness", properties.Smoothness);
                                rendererObj.material.SetTextureScale("_BaseMap", new Vector2(properties.TilingX, properties.TilingY));
                            }
                        }
                    }
                }
                else if (m_data.StructureType == StructureTypes.Human)
                {

                }
                else if (m_data.StructureType != StructureTypes.Stroke)
                {
                    // 構造物の設定勝手設定
                    if (oldRenderingMode != properties.RenderingModeSelectIndex)
                    {
                        // The generated-mesh types use the single meshRenderer from
                        // CreatePrefabMesh and follow the same change rules as imports. Humans
                        // need nothing here because RefreshPrefabMesh has already rebuilt their
                        // materials.
                        meshRenderer.material = GetLitShaderSurfaceType(properties.RenderingModeSelectIndex);
                        oldRenderingMode = properties.RenderingModeSelectIndex;

                        if (properties.IsEnabledBaseMap)
                        {
                            Texture2D texture2D = Tools.Instance.LoadImageFromPath(properties.BaseMapPath);
                            meshRenderer.material.SetTexture("_BaseMap", texture2D);
                        }
                        else
                        {
                            meshRenderer.material.SetTexture("_BaseMap", null);
                        }
                        oldBaseMapPath = properties.IsEnabledBaseMap == true ? properties.BaseMapPath : string.Empty;
                    }
                    else
                    {
                        if (properties.IsEnabledBaseMap)
                        {
                            if (oldBaseMapPath != properties.BaseMapPath)
                            {
                                Texture2D texture2D = Tools.Instance.LoadImageFromPath(properties.BaseMapPath);
                                meshRenderer.material.SetTexture("_BaseMap", texture2D);
                                oldBaseMapPath = properties.BaseMapPath;
                            }
                        }
                        else
                        {
                            Texture2D texture2D = null;
                            meshRenderer.material.SetTexture("_BaseMap", texture2D);
                            oldBaseMapPath = string.Empty;
                        }
                    }

                    meshRenderer.material.SetColor("_BaseColor", new Color(properties.Color.r / 255, properties.Color.g / 255, properties.Color.b / 255, properties.Alpha / 255));
                    meshRenderer.material.SetFloat("_Metallic", properties.Metalic);
                    meshRenderer.material.SetFloat("_Smoothness", properties.Smoothness);

                    // モデルのUVスケールは
                    Vector2 tilingVector = new Vector2(properties.TilingX, properties.TilingY);
                    // 反転時は
                    if (m_data.StructureType == StructureTypes.ShieldPlane)
                    {
                        if (properties.IsFlipV)
                        {// 縦のY軸を反転させた場合Y軸を反転で元に戻す
                            // Example: tiling (2, 1) with IsFlipV becomes (2, −1), and with
                            // IsFlipH as well it becomes (−2, −1). Only ShieldPlane records use
                            // the flip flags here.
                            tilingVector.y = tilingVector.y * -1f;
                        }
                        if (properties.IsFlipH)
                        {// 横のX軸を反転させた場合X軸を反転で元に戻す
                            tilingVector.x = tilingVector.x * -1f;
                        }
                    }

                    meshRenderer.material.SetTextureScale("_BaseMap", tilingVector);
                }
            }
        }

        /// <summary>
        /// Prefabメッシュ作成
        /// </summary>
        private void CreatePrefabMesh()
        {
            // Builds a new child under the entity with zero offset and no rotation, keeping
            // meshFilter and meshRenderer for later updates. unityMesh must already be set, as
            // CreateObj ensures before calling this.
            this._model = new GameObject();
            this._model.transform.SetParent(this.gameObject.transform);
            this._model.transform.localPosition = Vector3.zero;
            this._model.transform.localRotation = Quaternion.identity;

            meshFilter = this._model.AddComponent(typeof(MeshFilter)) as MeshFilter;
            meshFilter.mesh = new Mesh();

            // Each channel is set only when present, and triangles are set after vertices. Without
            // normals, they are calculated from the triangles.
            if (this.unityMesh.verts != null && this.unityMesh.verts.Length > 0)
            {
                meshFilter.mesh.SetVertices(this.unityMesh.verts);
            }

            if (this.unityMesh.inds != null && this.unityMesh.inds.Length > 0)
            {
                meshFilter.mesh.SetTriangles(this.unityMesh.inds, 0);
            }
            if (this.unityMesh.uvs != null && this.unityMesh.uvs.Length > 0)
            {
                meshFilter.mesh.SetUVs(0, this.unityMesh.uvs);
            }

            if (this.unityMesh.nors != null && this.unityMesh.nors.Length > 0)
            {
                meshFilter.mesh.SetNormals(this.unityMesh.nors);
            }
            else
            {
                meshFilter.mesh.RecalculateNormals();
            }

            meshRenderer = this._model.AddComponent(typeof(MeshRenderer)) as MeshRenderer;

            StructureProperties properties = m_data.StructurePropertiesPrefab;
            if (properties != null)
            {
                // The chosen mode and texture path are recorded as the baseline that
                // UpdateProperties compares against.
                meshRenderer.material = GetLitShaderSurfaceType(properties.RenderingModeSelectIndex);
                oldRenderingMode = properties.RenderingModeSelectIndex;

                Texture2D texture2D = null;
                if (properties.IsEnabledBaseMap)
                {
                    texture2D = Tools.Instance.LoadImageFromPath(properties.BaseMapPath);
                    oldBaseMapPath = properties.BaseMapPath;
                }
                else
                {
                    texture2D = null;
                    oldBaseMapPath = string.Empty;
                }
                meshRenderer.material.SetColor("_BaseColor", new Color(properties.Color.r / 255, properties.Color.g / 255, properties.Color.b / 255, properties.Alpha / 255));
                meshRenderer.material.SetFloat("_Metallic", properties.Metalic);
                meshRenderer.material.SetFloat("_Smoothness", properties.Smoothness);
                meshRenderer.material.SetTextureScale("_BaseMap", new Vector2(properties.TilingX, properties.TilingY));

                meshRenderer.material.SetTexture("_BaseMap", texture2D);
            }

            // モデルの衝突判定
            _model.AddComponent(typeof(MeshCollider));
        }

        /// <summary>
        /// ユーザー定義メッシュ作成
        /// </summary>
        private void CreateUserMesh()
        {
            // Builds a child mesh the same way as CreatePrefabMesh, with three differences: a URP
            // Lit material in fixed grey (0.43 on each color channel, fully opaque) instead of the
            // record's properties, and no collider.
            this._model = new GameObject();
            this._model.transform.SetParent(this.gameObject.transform);
            this._model.transform.localPosition = Vector3.zero;
            this._model.transform.localRotation = Quaternion.identity;

            meshFilter = this._model.AddComponent(typeof(MeshFilter)) as MeshFilter;
            meshFilter.mesh = new Mesh();

            if (this.unityMesh.verts != null && this.unityMesh.verts.Length > 0)
            {
                meshFilter.mesh.SetVertices(this.unityMesh.verts);
            }

            if (this.unityMesh.inds != null && this.unityMesh.inds.Length > 0)
            {
                meshFilter.mesh.SetTriangles(this.unityMesh.inds, 0);
            }
            if (this.unityMesh.uvs != null && this.unityMesh.uvs.Length > 0)
            {
                meshFilter.mesh.SetUVs(0, this.unityMesh.uvs);
            }

            if (this.unityMesh.nors != null && this.unityMesh.nors.Length > 0)
            {
                meshFilter.mesh.SetNormals(this.unityMesh.nors);
            }
            else
            {
                meshFilter.mesh.RecalculateNormals();
            }

            meshRenderer = this._model.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
            meshRenderer.material = new Material(Shader.Find("Universal Render Pipeline/Lit"));
            meshRenderer.material.color = new Color(0.43f, 0.43f, 0.43f, 1f);

            // Uses the texture from CreateTexture when one exists.
            if (texture != null)
            {
                meshRenderer.material.mainTexture = texture;
            }
        }

        /// <summary>
        /// 構造物削除
        /// </summary>
        public override void Destroy()
        {
            // Components are destroyed before the model itself. Unity's Destroy is deferred to the
            // end of the frame, and the references are nulled further down so no later call reuses
            // them.
            if (meshFilter != null)
            {
                GameObject.Destroy(meshFilter);
            }

            if (meshRenderer != null)
            {
                GameObject.Destroy(meshRenderer);
            }

            // Releases the mesh data through its own Destroy.
            if (unityMesh != null)
            {
                unityMesh.Destroy();
                unityMesh = null;
            }

            if (meshFilters != null)
            {
                foreach (MeshFilter meshFilter in meshFilters)
                {
                    GameObject.Destroy(meshFilter);
                }
            }

            if (meshRenderers != null)
            {
                foreach (Renderer rendererObj in meshRenderers)
                {
                    GameObject.Destroy(rendererObj);
                }
            }

            if (_model != null)
            {
                GameObject.Destroy(_model);
            }

            // Also hides the rect handle used by the select box.
            DeleteMeshSelectArea();

            // Cleared so that texture lookups after destruction find nothing.
            if (mLInfoMetaDataDic != null)
            {
                mLInfoMetaDataDic.Clear();
            }

            if (mLMaterials != null)
            {
                mLMaterials.Clear();
            }

            meshFilters = null;
            meshRenderers = null;

            meshRenderer = null;
            meshFilter = null;

            // Released here if RenderTextureTask has not already done so.
            if (this.sender != IntPtr.Zero)
            {
                UnityCommunicationNativeManager.Instance.DeleteTextureSender(this.sender);
                this.sender = IntPtr.Zero;
            }

            this.texture = null;

            // The base cleanup runs last, after this class has released its own objects.
            base.Destroy();
        }

        /// <summary>
        /// Returns a new material copied from a Resources template: OpaqueMaterial for opaque and
        /// rear projection, TransparentMaterial for transparent. _Rear is 1 only for rear
        /// projection, and transparent also sets _ZWrite to 1. Any other mode returns null.
        /// </summary>
        private Material GetLitShaderSurfaceType(StructureSettingRenderingMode type)
        {
            Material NowShader = null;
            switch (type)
            {
                case StructureSettingRenderingMode.Opaque:
                    NowShader = new Material(Resources.Load<UnityEngine.Material>("OpaqueMaterial"));
                    NowShader.SetFloat("_Rear", 0);
                    break;
                case StructureSettingRenderingMode.Transparent:
                    NowShader = new Material(Resources.Load<UnityEngine.Material>("TransparentMaterial"));
                    NowShader.SetFloat("_Rear", 0);
                    NowShader.SetFloat("_ZWrite", 1);
                    break;
                case StructureSettingRenderingMode.Rear_Projection:
                    NowShader = new Material(Resources.Load<UnityEngine.Material>("OpaqueMaterial"));
                    NowShader.SetFloat("_Rear", 1);
                    break;
                default: break;
            }
            return NowShader;
        }

        public override void OnHandleBeforeDrag(RuntimeTool tool, BaseHandle handle)
        {
            // The base class handles the event first, then the type helper.
            base.OnHandleBeforeDrag(tool, handle);
            if (unityStructurePrefab != null)
            {
                unityStructurePrefab.OnHandleBeforeDrag(tool, handle);
            }
        }

        /// <summary>
        /// The helper sees the drag first. For scale drags through a size handle, the mesh is then
        /// regenerated from the helper on every drag event, so the shape follows the handle live.
        /// </summary>
        public override void OnHandleDrag(RuntimeTool tool, BaseHandle handle)
        {
            base.OnHandleDrag(tool, handle);
            if (unityStructurePrefab != null)
            {
                unityStructurePrefab.OnHandleDrag(tool, handle);
                if (tool == RuntimeTool.Scale)
                {
                    if (handle != null)
                    {
                        if (handle is StructureSizeHandle || handle is StructureSizeXYHandle)
                        {
                            if (unityMesh != null)
                            {
                                unityMesh.Destroy();
                            }
                            unityMesh = unityStructurePrefab.GetUnityMesh();
                            UpdatePrefabMesh();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The same regeneration at drag end leaves the mesh matching the helper's final size.
        /// </summary>
        public override void OnHandleEndDrag(RuntimeTool tool, BaseHandle handle)
        {
            base.OnHandleEndDrag(tool, handle);
            if (unityStructurePrefab != null)
            {
                unityStructurePrefab.OnHandleEndDrag(tool, handle);
                if (tool == RuntimeTool.Scale)
                {
                    if (handle != null)
                    {
                        if (handle is StructureSizeHandle || handle is StructureSizeXYHandle)
                        {
                            if (unityMesh != null)
                            {
                                unityMesh.Destroy();
                            }
                            unityMesh = unityStructurePrefab.GetUnityMesh();
                            UpdatePrefabMesh();
                        }
                    }
                }
            }
        }

        public override void OnSelection()
        {
            base.OnSelection();
        }

        public override void UnSelection()
        {
            // Leaving selection also removes the select box and hides its handle.
            base.UnSelection();
            DeleteMeshSelectArea();
        }

        /// <summary>
        /// The handle comes from HandleEditor and is only deactivated; the box object itself is
        /// destroyed.
        /// </summary>
        public void DeleteMeshSelectArea()
        {
            if (meshSelectAreaHandle != null)
            {
                meshSelectAreaHandle.gameObject.SetActive(false);
            }

            if (meshSelectArea)
            {
                GameObject.Destroy(meshSelectArea);
            }
        }

        /// <summary>
        /// Requires a selected import entity that has a model; otherwise it returns false and
        /// creates nothing.
        /// </summary>
        public bool CreateMeshSelectArea()
        {
            if (!isSelected)
            {
                return false;
            }

            if (m_data.StructureType != StructureTypes.Import)
            {
                return false;
            }

            if (_model == null)
            {
                return false;
            }

            GameObject gameObject = (GameObject)Resources.Load("MeshSelectArea");
            // Parenting, zeroing the local position and unparenting place the box at the entity's
            // world position while leaving it free to move on its own. Its _MainColor is then made
            // fully transparent.
            meshSelectArea = GameObject.Instantiate(gameObject);
            meshSelectArea.transform.SetParent(this.gameObject.transform);
            meshSelectArea.transform.localPosition = Vector3.zero;
            meshSelectArea.transform.SetParent(null);
            meshSelectArea.GetComponent<Renderer>().material.SetColor("_MainColor", new Color(0, 0, 0, 0));

            if (isSelected)
            {
                // The entity is removed from the handle editor's targets so the rect handle drives
                // the box instead of the entity.
                HandleEditor.Instance.RemoveTarget(this);
            }

            // The rect handle gets the box as its only target and is refreshed to match it.
            meshSelectAreaHandle = HandleEditor.Instance.GetEntityHandleTool(EntityHandleTool.GeneraRect);
            meshSelectAreaHandle.Targets = new Transform[] { meshSelectArea.transform };
            meshSelectAreaHandle.gameObject.SetActive(true);
            meshSelectAreaHandle.Refresh();

            return true;
        }

        public void FlipStructureImportMesh(string rootPath)
        {
            // Needs a select box, the filters gathered at import and a model. Without them nothing
            // is flipped, but the select box is still removed at the end.
            if (meshSelectArea != null)
            {
                if (meshFilters != null)
                {
                    if (_model != null)
                    {
                        for (int i = 0; i < meshFilters.Length; i++)
                        {
                            // sharedMesh is edited in place, so every filter and collider using
                            // that mesh sees the change.
                            Mesh mesh = meshFilters[i].sharedMesh;
                            var vertices = new List<Vector3>();
                            var normals = new List<Vector3>();
                            mesh.GetVertices(vertices);
                            mesh.GetNormals(normals);
                            var flippedVertices = new HashSet<int>();
                            // Every submesh reads and writes the same vertex and normal lists. The
                            // negated normals therefore build up across submeshes and are written
                            // back once, after the loop; a vertex's normal is negated only once.
                            if (mesh.subMeshCount == 1)
                            {
                                var triangles = new List<int>();
                                mesh.GetTriangles(triangles, 0);
                                // The rewritten index list goes back into the same submesh slot it
                                // was read from.
                                mesh.SetTriangles(UpdateFlipMesh(triangles, vertices, normals, meshFilters[i], flippedVertices), 0);
                            }
                            else
                            {
                                for (int j = 0; j < mesh.subMeshCount; j++)
                                {
                                    var triangles = new List<int>();
                                    mesh.GetTriangles(triangles, j);
                                    mesh.SetTriangles(UpdateFlipMesh(triangles, vertices, normals, meshFilters[i], flippedVertices), j);
                                }
                            }

                            mesh.SetNormals(normals);
                            MeshCollider meshCollider = meshFilters[i].gameObject.GetComponent<MeshCollider>();
                            if (meshCollider)
                            {
                                // Clearing and then reassigning sharedMesh makes the collider take
                                // the edited geometry.
                                meshCollider.sharedMesh = null;
                                meshCollider.sharedMesh = mesh;
                            }
                        }
                        var importInfo = m_data.StructurePrefab as StructureImport;
                        // After every filter is processed, the edited meshes are saved under
                        // rootPath with the model's name, the metadata, the materials and the
                        // source file path.
                        StructurePrefabManager.Instance.SaveFBX(objId, meshFilters, rootPath, _model.gameObject.name, mLInfoMetaDataDic, mLMaterials, importInfo.ModelFilePath);
                    }
                }
            }
            DeleteMeshSelectArea();
        }

        private List<int> UpdateFlipMesh(List<int> triangles, List<Vector3> vertices, List<Vector3> normals, MeshFilter meshFilter, HashSet<int> flippedVertices)
        {
            // The new index list has the same length and is filled three indices at a time, one
            // triangle per pass.
            var newTriangs = new int[triangles.Count];

            for (int i = 0; i < triangles.Count; i += 3)
            {
                // Vertex positions are converted through the child mesh filter's own transform.
                Vector3 d1 = meshSelectArea.transform.InverseTransformPoint(meshFilter.transform.TransformPoint(vertices[triangles[i]]));
                // Every corner goes from the filter's local space through world space into the
                // box's local space.
                Vector3 d2 = meshSelectArea.transform.InverseTransformPoint(meshFilter.transform.TransformPoint(vertices[triangles[i + 1]]));
                Vector3 d3 = meshSelectArea.transform.InverseTransformPoint(meshFilter.transform.TransformPoint(vertices[triangles[i + 2]]));
                // mesh検索Area内に三角ポリゴンがあるか判断
                if (Mathf.Abs(d1.x) <= 0.5f && Mathf.Abs(d1.y) <= 0.5f && Mathf.Abs(d1.z) <= 0.5f &&
                  Mathf.Abs(d2.x) <= 0.5f && Mathf.Abs(d2.y) <= 0.5f && Mathf.Abs(d2.z) <= 0.5f &&
                  Mathf.Abs(d3.x) <= 0.5f && Mathf.Abs(d3.y) <= 0.5f && Mathf.Abs(d3.z) <= 0.5f)
                {
                    // A triangle counts only when all three corners lie in the box's local unit
                    // cube, ±0.5 per axis. Example: for a box scaled 2 at the origin, a corner at
                    // world (0.8, 0, 0) maps to 0.4 and is inside, while one at (1.2, 0, 0) maps
                    // to 0.6 and is outside. Swapping the first and third index turns (a, b, c)
                    // into (c, b, a), which reverses the winding and faces the triangle the other
                    // way.
                    newTriangs[i] = triangles[i + 2];
                    newTriangs[i + 1] = triangles[i + 1];
                    newTriangs[i + 2] = triangles[i];

                    // Normals are per vertex and are flipped only when every vertex has one. The
                    // set makes sure each vertex is negated once even when several triangles share
                    // it, and a vertex shared with a triangle outside the box is negated as well.
                    if (normals.Count == vertices.Count)
                    {
                        if (flippedVertices.Add(triangles[i])) normals[triangles[i]] = normals[triangles[i]] * -1f;
                        if (flippedVertices.Add(triangles[i + 1])) normals[triangles[i + 1]] = normals[triangles[i + 1]] * -1f;
                        if (flippedVertices.Add(triangles[i + 2])) normals[triangles[i + 2]] = normals[triangles[i + 2]] * -1f;
                    }
                }
                else
                {
                    // Triangles outside the box are copied unchanged.
                    newTriangs[i] = triangles[i];
                    newTriangs[i + 1] = triangles[i + 1];
                    newTriangs[i + 2] = triangles[i + 2];
                }
            }

            return newTriangs.ToList();
        }

        private GameObject GetHumanPrefabObj(StructureHuman structureHuman)
        {
            string fileName = "";
            string typeText = "";
            string shapeText = "";

            // Type and shape map to lowercase words, and an unmatched value leaves its word empty.
            if (structureHuman.Type == HumanType.Man)
            {
                typeText = "man";
            }
            else if (structureHuman.Type == HumanType.Woman)
            {
                typeText = "woman";
            }
            else if (structureHuman.Type == HumanType.Boy)
            {
                typeText = "boy";
            }
            else if (structureHuman.Type == HumanType.Girl)
            {
                typeText = "girl";
            }

            if (structureHuman.Shape == ShapeType.Standing)
            {
                shapeText = "standing";
            }
            else if (structureHuman.Shape == ShapeType.Sitting)
            {
                shapeText = "sitting";
            }

            // Example: a standing man gives standing_man.fbx.
            fileName = shapeText + "_" + typeText + ".fbx";

            // Cached templates are returned directly. The first request loads the file and stores
            // whatever comes back, null included.
            if (humanDic.ContainsKey(fileName))
            {
                return humanDic[fileName];
            }

            GameObject gameObject = GetHumanModel(fileName);

            // 格納(次回以降の人の表示パフォーマンスアップ)
            humanDic.Add(fileName, gameObject);

            return gameObject;
        }



        private GameObject GetHumanModel(string fileName)
        {
            string path = "";
            GameObject gameObject = null;

            // Looks in a Sim\human folder one level above the application's data folder. A missing
            // file returns null.
            path = Path.Combine(Path.Combine(Application.dataPath, "../"), @"Sim\human\");

            path = Path.Combine(path, fileName);
            if (!File.Exists(path))
            {
                return gameObject;
            }

            // An empty or failed load also returns null.
            MeshLoadService meshLoadService = new MeshLoadService();
            var meshResult = meshLoadService.LoadFile(path, "");

            if (meshResult == null || meshResult.mesh == null || meshResult.mesh.Count <= 0)
            {
                return gameObject;
            }

            // The only caller builds names ending in .fbx, so the FBX flag is set here. The shared
            // metadata and material collections are filled for the human branch's texture
            // fallback.
            if (Path.GetExtension(path).Equals(".fbx", StringComparison.OrdinalIgnoreCase))
            {
                gameObject = StructurePrefabManager.Instance.CreateStructurePrefabImport(meshResult, true, mLInfoMetaDataDic, mLMaterials);
            }
            else
            {
                gameObject = StructurePrefabManager.Instance.CreateStructurePrefabImport(meshResult, false, mLInfoMetaDataDic, mLMaterials);
            }

            // The template is scaled by 1.03 and deactivated. Instantiated copies take both, which
            // is why the human grid activates each copy.
            gameObject.transform.localScale = Vector3.one * 1.03f;
            gameObject.SetActive(false);
            return gameObject;
        }
    }
}
