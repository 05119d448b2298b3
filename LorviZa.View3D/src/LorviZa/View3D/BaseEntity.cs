/*
 * Base for scene entities built from a Model.BaseObject: the constructor copies id, type and name
 * from the data, Init resolves the runtime editor and hooks the camera's command-buffer event,
 * CreateObj makes the root GameObject, and CreateOver snapshots the child renderers and their
 * materials so ChangeRenderMaterial can swap them and RecoverDefaultMaterial can put them back. A
 * screen-space name label is created lazily from CameraEntityWidget, kept in step with the data's
 * Hide flag and the show-name setting, and repositioned on each Tick. RefreshEntity adopts new
 * data and re-applies lock, hide and label through the virtual methods. Destroy undoes Init, tears
 * down children first and releases the GameObject and label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Battlehub.RTCommon;
using Battlehub.Utils;
using LorviZa.View3D;
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace LorviZa.View3D
{
    public abstract class BaseEntity
    {
        public BaseEntity Parent;
        /// <summary>
        /// Destroy walks these recursively; null entries are skipped.
        /// </summary>
        public BaseEntity[] Children;

        /// <summary>
        /// Holds ObjType as an int; it also prefixes the GameObject name built in CreateObj.
        /// </summary>
        protected int _type;
        private string _objName;

        private string _objId;

        private Model.BaseObject _data;
        protected GameObject _gameObject;
        protected GameObject _model;
        /// <summary>
        /// Each renderer's materials as captured by InitMeshAndRender, which are the arrays
        /// RecoverDefaultMaterial puts back; stays null until a renderer has been found.
        /// </summary>
        protected Dictionary<Renderer, Material[]> m_RenderMaterialPairs;
        /// <summary>
        /// Renderers under gameObject except those on IIASurfaceLayer; Bounds is computed from
        /// these.
        /// </summary>
        protected Renderer[] m_renderer;

        public bool isInit;
        protected bool isSelected = false;
        /// <summary>
        /// Fired by HideFuntion after the hide state changes; Destroy removes all listeners.
        /// </summary>
        public UnityEvent<BaseEntity> Refresh = new UnityEvent<BaseEntity>();
        protected Battlehub.RTCommon.RuntimeHandlesComponent Appearance;
        protected Battlehub.RTCommon.RuntimeTool runtimeTool;
        protected Battlehub.RTCommon.RuntimeTool prevRuntimeTool;

        protected RectTransform listName = null;
        protected TextMeshProUGUI listNameTextCom;

        /// <summary>
        /// These three initializers read the singletons when the entity is constructed, so
        /// ViewSettingManager.Instance.ViewSetting must already be assigned; later changes arrive
        /// through EditModeChange, ShowListName and SetRunState.
        /// </summary>
        protected Model.EditModeType editModeType = ViewSettingManager.Instance.ViewSetting.EditMode;
        protected Battlehub.RTCommon.IRTE m_editor;

        protected bool showListName = ViewSettingManager.Instance.ViewSetting.ShowListName;
        protected bool runState = ViewportManager.Instance.RunState;

        /// <summary>
        /// data must be non-null, since its fields are read at once.
        /// </summary>
        public BaseEntity(Model.BaseObject data)
        {
            _data = data;
            _objId = data.ObjId;
            _type = (int)data.ObjType;
            _objName = data.ObjName;
        }

        public int type => _type;

        public string ObjName { get => _objName; }

        public string objId => _objId;

        public Model.BaseObject data => _data;

        public GameObject gameObject => _gameObject;

        public GameObject model => _model;

        public Dictionary<Renderer, Material[]> RenderMaterialPairs { get => m_RenderMaterialPairs; }

        public Renderer[] Renderer => m_renderer;

        public virtual bool ClickToSelect { get => true; }

        public virtual bool SelectionHightLight { get => true; }

        /// <summary>
        /// Must run before Tick or ShowListName place a visible label, because both look up the
        /// scene camera through m_editor.
        /// </summary>
        public virtual void Init()
        {
            isInit = true;
            m_editor = Battlehub.RTCommon.IOC.Resolve<Battlehub.RTCommon.IRTE>();

            RuntimeHandlesComponent.InitializeIfRequired(ref Appearance);

            //ViewManager 3D视图启动额外渲染
            ViewManager.Instance.rteCamera_beforeImageEffects.CommandBufferRefresh += RefreshCommandBuffer;
        }

        public virtual void Destroy()
        {
            // ToList copies the array before iterating; children are destroyed before this entity
            // unhooks itself and releases its own objects.
            Children?.ToList().ForEach(child =>
            {
                if (child != null)
                {
                    child.Destroy();
                }
            });
            isInit = false;
            Refresh?.RemoveAllListeners();

            // Removes the handler added in Init, so the camera stops calling into a destroyed
            // entity.
            ViewManager.Instance.rteCamera_beforeImageEffects.CommandBufferRefresh -= RefreshCommandBuffer;
            ReleaseObj();
        }

        public virtual void MarkAsDestroyed(bool value)
        {

        }

        /// <summary>
        /// Runs every frame so the label keeps following the object on screen.
        /// </summary>
        public virtual void Tick()
        {
            SetListNamePos();
        }

        /// <summary>
        /// Makes only an empty root GameObject, and only when data is set; for type 3, name "Box"
        /// and id "42" the name is "[3]Box42".
        /// </summary>
        public virtual void CreateObj(Action<object> callback)
        {
            if (data != null)
            {
                _gameObject = new GameObject();
                _gameObject.name = $"[{_type.ToString()}]{_data.ObjName}{objId}";
            }
        }

        /// <summary>
        /// The label is created only when it would be visible; once it exists it is kept and only
        /// shown or hidden. The text colour is reset to black on every call, so a colour from
        /// SetListNameColor lasts only until the next refresh.
        /// </summary>
        protected virtual void RefreshListName()
        {
            if (data != null)
            {
                var name = data.ObjName;
                if (listName == null && !_data.Hide && showListName)
                {
                    listName = CameraEntityWidget.Instance.CreateListName();
                }

                if (listName != null)
                {
                    listNameTextCom = listName.GetComponentInChildren<TextMeshProUGUI>();
                    if (listNameTextCom != null)
                    {
                        listNameTextCom.text = name;
                        listNameTextCom.color = Color.black;
                    }

                    listName.gameObject.SetActive(!_data.Hide && showListName);
                }
            }
        }

        /// <summary>
        /// Writes the name into the data object itself before refreshing, so the data is renamed,
        /// not only the label.
        /// </summary>
        public void RefreshListName(string name)
        {
            if (data != null)
            {
                data.ObjName = name;
                RefreshListName();
            }
        }

        /// <summary>
        /// Places the label at the object's screen point in the scene window camera, shifted by
        /// (10,10) divided by the screen scale; with scale 2 the shift is (5,5). Does nothing while
        /// the label is missing or hidden.
        /// </summary>
        protected void SetListNamePos()
        {
            if (listName != null && listName.gameObject.activeSelf)
            {
                var scale = GraphicsUtility.GetScreenScale(gameObject.transform.position, m_editor.GetWindow(RuntimeWindowType.Scene).Camera);
                var offset = new Vector2(10, 10) / scale;
                var screenpoint = RectTransformUtility.WorldToScreenPoint(m_editor.GetWindow(RuntimeWindowType.Scene).Camera, gameObject.transform.position);

                listName.transform.position = screenpoint + offset;
            }
        }

        protected void SetListNameColor(Color color)
        {
            if (listNameTextCom != null)
            {
                listNameTextCom.color = color;
            }
        }

        /// <summary>
        /// Call once the object's hierarchy is built, since the renderer snapshot covers only the
        /// children present at that point.
        /// </summary>
        public virtual void CreateOver()
        {
            InitMeshAndRender();
        }

        protected virtual void InitMeshAndRender()
        {
            // Cleared first so a repeated call does not hit Dictionary.Add's duplicate-key
            // exception for a renderer already stored.
            m_RenderMaterialPairs?.Clear();

            m_renderer = gameObject.GetComponentsInChildren<Renderer>();
            if (m_renderer != null)
            {
                // When the layer name is not defined, NameToLayer returns -1, which matches no
                // renderer, so nothing is filtered out.
                m_renderer = m_renderer.Where(render => render.gameObject.layer != LayerMask.NameToLayer("IIASurfaceLayer")).ToArray();
            }

            if (m_renderer != null && m_renderer.Length > 0)
            {
                foreach (var item in m_renderer)
                {
                    var materials = item.materials;
                    if (m_RenderMaterialPairs == null)
                    {
                        m_RenderMaterialPairs = new Dictionary<Renderer, Material[]>();
                    }

                    m_RenderMaterialPairs.Add(item, materials);
                }
            }
        }

        /// <summary>
        /// Gives every snapshotted renderer the same material array; a no-op until
        /// InitMeshAndRender has found at least one renderer.
        /// </summary>
        public virtual void ChangeRenderMaterial(Material[] materials)
        {
            if (m_RenderMaterialPairs == null)
            {
                return;
            }

            foreach (var renderer in m_RenderMaterialPairs.Keys)
            {
                renderer.materials = materials;
            }
        }

        /// <summary>
        /// Restores each renderer's own array from the snapshot, undoing ChangeRenderMaterial.
        /// </summary>
        public virtual void RecoverDefaultMaterial()
        {
            if (m_RenderMaterialPairs == null)
            {
                return;
            }

            var iterator = m_RenderMaterialPairs.GetEnumerator();
            while (iterator.MoveNext())
            {
                iterator.Current.Key.materials = iterator.Current.Value;
            }
        }

        public virtual MemberInfo[] GetMemberInfo()
        {
            // GetFields on the runtime type returns its public fields, including subclass fields
            // as well as Parent, Children, isInit and Refresh.
            return GetType().GetFields();
        }

        /// <summary>
        /// Emptying the snapshot stops later material swaps from touching the released renderers;
        /// Unity carries out both Destroy calls at the end of the current frame.
        /// </summary>
        public virtual void ReleaseObj()
        {
            if (gameObject != null)
            {
                m_RenderMaterialPairs?.Clear();

                UnityEngine.Object.Destroy(gameObject);
            }

            if (listName != null)
            {
                UnityEngine.Object.Destroy(listName.gameObject);
                listNameTextCom = null;
            }
        }

        /// <summary>
        /// The order matters: new data is adopted first, lock and hide are re-applied from it, then
        /// the label picks up the name and visibility. Passing null keeps the current data.
        /// </summary>
        public void RefreshEntity(Model.BaseObject data = null)
        {
            RefreshObject(data);
            RefreshState();
            RefreshListName();
        }

        protected virtual void RefreshObject(Model.BaseObject data = null)
        {
            if (data != null)
            {
                _data = data;
            }
        }

        /// <summary>
        /// Goes through the virtual methods so subclass overrides react to the stored state.
        /// </summary>
        private void RefreshState()
        {
            LockFuntion(_data.Lock);
            HideFuntion(_data.Hide);
        }

        public virtual void LockFuntion(bool lockState)
        {
            _data.Lock = lockState;
        }

        /// <summary>
        /// _model must be assigned by then, since model.gameObject is read on it; the label refresh
        /// and the Refresh event follow the data change.
        /// </summary>
        public virtual void HideFuntion(bool hideState)
        {
            _data.Hide = hideState;
            model.gameObject?.SetActive(!hideState);
            RefreshListName();
            Refresh?.Invoke(this);
        }

        public virtual void OnSelection()
        {
            isSelected = true;
        }

        public virtual void UnSelection()
        {
            isSelected = false;
        }

        /// <summary>
        /// Union of all renderer bounds in world space; boxes spanning x 0..1 and 2..3 give centre
        /// x 1.5 and size 3. Without renderers a RectTransform root uses its rect bounds, otherwise
        /// an empty Bounds at the origin.
        /// </summary>
        public virtual Bounds Bounds
        {
            get 
            {
                if (m_renderer != null && m_renderer.Length != 0)
                {
                    Bounds compoundBounds = m_renderer[0].bounds;
                    for (int i = 1; i < m_renderer.Length; ++i)
                    {
                        compoundBounds.Encapsulate(m_renderer[i].bounds);
                    }

                    return compoundBounds;
                }

                if (gameObject != null && gameObject.transform is RectTransform)
                {
                    return ((RectTransform)gameObject.transform).CalculateRelativeRectTransformBounds();
                }

                return new Bounds();
            }
        }

        public virtual void SetLayer(int layer)
        {
            Tools.Instance.ChangeLayersRecursively(_gameObject, layer);
        }

        /// <summary>
        /// 更改运行状态
        /// </summary>
        public virtual void SetRunState(bool isRun)
        {
            // Only stores the flag here; overrides react to the change.
            runState = isRun;
        }

        /// <summary>
        /// Detaches only when directly parented to the dragged root, so the entity keeps its world
        /// position while the root moves.
        /// </summary>
        public virtual void OnRootBeforeDrag(Transform root)
        {
            if (gameObject.transform.parent == root)
            {
                gameObject.transform.parent = null;
            }
        }

        public virtual void OnRootDrag(Vector3 rootPos)
        {
        }

        /// <summary>
        /// Re-parents to the root unconditionally, including entities that were not detached at
        /// drag start.
        /// </summary>
        public virtual void OnRootEndDrag(Transform root, Vector3 rootPos)
        {
            gameObject.transform.parent = root;
        }

        /// <summary>
        /// Called on every CommandBufferRefresh of the camera hooked in Init; the base version adds
        /// nothing.
        /// </summary>
        protected virtual void RefreshCommandBuffer(IRTECamera camera)
        {
        }

        public virtual void EditModeChange(Model.EditModeType editMode)
        {
            editModeType = editMode;
        }

        /// <summary>
        /// Same creation and visibility rules as RefreshListName, but the label is also placed at
        /// once, so it does not appear at a stale position until the next Tick; needs m_editor from
        /// Init.
        /// </summary>
        public virtual void ShowListName(bool isShow)
        {
            showListName = isShow;
            if (listName == null && !_data.Hide && showListName)
            {
                listName = CameraEntityWidget.Instance.CreateListName();
            }

            if (listName != null && !_data.Hide && showListName)
            {
                listNameTextCom = listName.GetComponentInChildren<TextMeshProUGUI>();
                if (listNameTextCom != null)
                {
                    var name = data.ObjName;
                    listNameTextCom.text = name;
                    listNameTextCom.color = Color.black;
                }

                var scale = GraphicsUtility.GetScreenScale(gameObject.transform.position, m_editor.GetWindow(RuntimeWindowType.Scene).Camera);
                var offset = new Vector2(10, 10) / scale;
                var screenpoint = RectTransformUtility.WorldToScreenPoint(m_editor.GetWindow(RuntimeWindowType.Scene).Camera, gameObject.transform.position);
                listName.transform.position = screenpoint + offset;
            }

            if (listName != null)
            {
                listName.gameObject.SetActive(!_data.Hide && showListName);
            }
        }
    }
}
