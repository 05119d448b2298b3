/*
 * Routes scene-editor input to the group of views registered for the active view type, and turns
 * transform-handle drags into shared-memory updates. Init registers four views, resolves the
 * runtime editor, finds the scene gizmo, grid and scene component, adds a camera component, and
 * subscribes to handle events. Release undoes these steps, so Init must run before Tick or
 * Release. Each Tick polls the mouse and a fixed key list, forwards them to the views in
 * EnableView, ticks those views, and refreshes the camera's command buffer on a timer. Holding Q
 * or left Alt suspends the active views, and releasing both resumes them.
 */
using LorviZa;
using LorviZa.Model;
using System.Collections.Generic;
using System.Linq;
using Battlehub.RTCommon;
using Battlehub.RTEditor;
using LorviZa.View3D;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Rendering;
using KeyCode = UnityEngine.KeyCode;
using Object = System.Object;

namespace LorviZa.View3D {
	public class ViewManager {
		/// <summary>
		/// Created on first access through getInstance. Release does not clear it, so a later Init
		/// works on the same instance.
		/// </summary>
		private static ViewManager _instance;
		public static ViewManager Instance => getInstance();

		/// <summary>
		/// AddView appends to the list for a type rather than replacing it, so one view type can
		/// hold several views.
		/// </summary>
		private Dictionary<ViewType, List<IView>> viewDic = new Dictionary<ViewType, List<IView>>();
		/// <summary>
		/// Holds the very list stored in viewDic for the current viewType, or null when that type
		/// has none. Because it is the same list object, RemoveView shrinks it too. Every
		/// forwarding method checks it for null.
		/// </summary>
		private List<IView> EnableView;

		public AutoAdjustView AutoAdjustView = new AutoAdjustView();
		public SelectionView SelectionView = new SelectionView();
		public ContentView ViewContentView = new ContentView();
		public TapelineView TapelineView = new TapelineView();

		/// <summary>
		/// Tick adds deltaTime to rteCameraUpdateTime until it reaches this many seconds. At 60 fps
		/// (about 0.0167 s per frame), a refresh check happens roughly every six frames.
		/// </summary>
		private float rteCameraRefreshTime = .1f;
		public IRTECamera rteCamera_beforeImageEffects;
		float rteCameraUpdateTime;

		/// <summary>
		/// The type last passed to EnterView. Until the first call, it holds the enum's zero value.
		/// </summary>
		private ViewType viewType;
		private HandleEditor handleEditor;

		private IRTE m_editor;

		/// <summary>
		/// Evaluated on each access, and null until Init has resolved m_editor.
		/// </summary>
		private RuntimeWindow m_runtimeWindow => m_editor?.GetWindow(RuntimeWindowType.Scene);

		private SceneGizmo m_sceneGizmo;
		public SceneGizmo SceneGizmo => m_sceneGizmo;

		private SceneGrid m_sceneGrid;
		public SceneGrid SceneGrid => m_sceneGrid;

		private RuntimeSceneComponent m_sceneComponent;

		public RuntimeSceneComponent RuntimeSceneComponent => m_sceneComponent;

		// The scene components of the top, front and left panes of the four-pane view.
		public RuntimeSceneComponent RuntimeSceneComponentTop => (m_editor as RTEBase)?.TopWindow?.GetComponent<RuntimeSceneComponent>();
		public RuntimeSceneComponent RuntimeSceneComponentFwd => (m_editor as RTEBase)?.FwdWindow?.GetComponent<RuntimeSceneComponent>();
		public RuntimeSceneComponent RuntimeSceneComponentLeft => (m_editor as RTEBase)?.LeftWindow?.GetComponent<RuntimeSceneComponent>();

		/// <summary>
		/// Looked up on each access, so m_sceneComponent must already have been found by Init.
		/// </summary>
		RuntimeSceneInput RuntimeSceneInput => m_sceneComponent.gameObject.GetComponent<RuntimeSceneInput>();

		/// <summary>
		/// The tool last reported by MouseHandle, or 0 when no handle was hit. EnterView replays it
		/// to newly entered views.
		/// </summary>
		private EntityHandleTool currentHandleType;
		private bool lockMouse = false;

		/// <summary>
		/// The setter also drives the current handle's BaseHandleInput switch to the opposite
		/// value. While the mouse is locked, AnyMouse returns at once, so mouse, Q and Alt handling
		/// stop, but AnyKey still forwards key events.
		/// </summary>
		public bool LockMouse {
			get => lockMouse;
			set {
				lockMouse = value;
				if (handleEditor.CurrentHandle != null) {
					var switchHandle = handleEditor.CurrentHandle.gameObject.GetComponent<BaseHandleInput>();
					if (switchHandle != null) {
						switchHandle.setSwitch(!value);
					}
				}
			}
		}

		bool isMouseOnHandle;

		/// <summary>
		/// AnyKey polls only these keys, and only they reach the views as KeyDown/KeyUp.
		/// </summary>
		private static List<KeyCode> keyCodes = new List<KeyCode> {
			KeyCode.Return, KeyCode.LeftAlt, KeyCode.W, KeyCode.E, KeyCode.S, KeyCode.A, KeyCode.D, KeyCode.Q, KeyCode.R,KeyCode.B
		};

		bool keyCode_Q = false;

		/// <summary>
		/// Acts only on a change of state. While Q is held the editor tool is View; on release it
		/// is set to None whatever it was before, and then the views are exited or re-entered.
		/// </summary>
		bool KeyCode_Q {
			get => keyCode_Q;
			set {
				if (value != keyCode_Q) {
					keyCode_Q = value;
					if (keyCode_Q) {
						m_editor.Tools.Current = RuntimeTool.View;
					} else {
						m_editor.Tools.Current = RuntimeTool.None;
					}

					SpecialKeysFuntion();
				}
			}
		}

		bool keyCode_LeftAlt = false;

		/// <summary>
		/// Same change-only behaviour as KeyCode_Q, but without touching the editor tool.
		/// </summary>
		bool KeyCode_LeftAlt {
			get => keyCode_LeftAlt;
			set {
				if (value != keyCode_LeftAlt) {
					keyCode_LeftAlt = value;
					SpecialKeysFuntion();
				}
			}
		}


		private static ViewManager getInstance() {
			if (_instance == null) {
				_instance = new ViewManager();
			}

			return _instance;
		}

		/// <summary>
		/// Each AddView calls view.Init before the editor, gizmo and scene component below are set.
		/// IOC.Resolve must precede the camera step, because m_runtimeWindow is null without
		/// m_editor, and the Camera access would then throw.
		/// </summary>
		public void Init() {

			AddView(ViewType.AutoAdjustView, AutoAdjustView);
			AddView(ViewType.SelectView, SelectionView);
			AddView(ViewType.ContentView, ViewContentView);
			AddView(ViewType.TapelineView, TapelineView);

			handleEditor = HandleEditor.Instance;

			m_editor = IOC.Resolve<IRTE>();

			m_sceneGizmo = GameObject.FindFirstObjectByType<SceneGizmo>();
			m_sceneGrid = GameObject.FindFirstObjectByType<SceneGrid>();
			m_sceneComponent = GameObject.FindFirstObjectByType<RuntimeSceneComponent>();

			rteCamera_beforeImageEffects = m_runtimeWindow.Camera.gameObject.AddComponent<RTECamera>();
			rteCamera_beforeImageEffects.Event = CameraEvent.BeforeImageEffects;

			AddListenerHandle();
		}

		/// <summary>
		/// Listeners are removed first, then each view is released through RemoveView, then the
		/// RTECamera that Init added is destroyed.
		/// </summary>
		public void Release() {

			RemoveListenerHandle();

			RemoveView(AutoAdjustView);
			RemoveView(SelectionView);
			RemoveView(ViewContentView);
			RemoveView(TapelineView);

			MonoBehaviour.Destroy((RTECamera)rteCamera_beforeImageEffects);
		}

		/// <summary>
		/// Input is dispatched before the timer check. The command buffer is rebuilt only when no
		/// override is set, but the timer resets either way.
		/// </summary>
		public void Tick() {
			TickEvent();
			rteCameraUpdateTime += Time.deltaTime;
			if (rteCameraUpdateTime >= rteCameraRefreshTime) {
				if (rteCamera_beforeImageEffects.CommandBufferOverride == null) {
					rteCamera_beforeImageEffects.RefreshCommandBuffer();
				}

				rteCameraUpdateTime = 0;
			}
		}


		/// <summary>
		/// RemoveListenerHandle must pass these same method groups for the removal to match.
		/// </summary>
		private void AddListenerHandle() {
			handleEditor.OnHandleBeginDrag.AddListener(HandleBeginDrag);
			handleEditor.OnHandleEndDrag.AddListener(HandleEndDrag);
			handleEditor.OnHandleDrag.AddListener(HandleDrag);
			handleEditor.OnMouseHandle.AddListener(MouseHandle);
			handleEditor.OnOriginEndDrag.AddListener(OriginDragEnd);
			handleEditor.OnOriginDrag.AddListener(OriginDrag);
		}


		private void RemoveListenerHandle() {
			handleEditor.OnHandleBeginDrag.RemoveListener(HandleBeginDrag);
			handleEditor.OnHandleEndDrag.RemoveListener(HandleEndDrag);
			handleEditor.OnHandleDrag.RemoveListener(HandleDrag);
			handleEditor.OnMouseHandle.RemoveListener(MouseHandle);
			handleEditor.OnOriginEndDrag.RemoveListener(OriginDragEnd);
			handleEditor.OnOriginDrag.RemoveListener(OriginDrag);
		}

		private void HandleBeginDrag(BaseHandle baseHandle, List<TransformEntity> transformEntities) {
		}

		/// <summary>
		/// Sends the final state with false, whereas HandleDrag sends each intermediate step with
		/// true. GeneraRect, ContentsOutLineRect and Cube all go through the rect update. Tools not
		/// listed here send nothing.
		/// </summary>
		private void HandleEndDrag(BaseHandle baseHandle, List<TransformEntity> transformEntities) {
			switch (baseHandle.Tool) {
				case EntityHandleTool.GeneralMove:
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_CenterUnity(transformEntities.ToArray(), false);
					break;
				case EntityHandleTool.GeneraRotate:
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_RotationUnity(transformEntities.ToArray(), false);
					break;
				case EntityHandleTool.GeneraScale:
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_ScaleUnity(transformEntities.ToArray(), false);
					break;
				case EntityHandleTool.GeneraRect:
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_RectUnity(transformEntities.ToArray(), false);
					break;
				case EntityHandleTool.ContentsOutLineRect:
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_RectUnity(transformEntities.ToArray(), false);
					break;
				case EntityHandleTool.Cube:
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_RectUnity(transformEntities.ToArray(), false);
					break;
				case EntityHandleTool.Cylinder:
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_CircleUnity(transformEntities.ToArray(), false);
					break;
				case EntityHandleTool.StructureSize:
					// Only StructureEntity items are kept. The ids and prefabs are built from the
					// same filtered array, so index i of both refers to one entity. The cast to
					// StructureObject throws if an entity's data is of another type.
					var str_entities = transformEntities.Where(entity => entity is StructureEntity).ToArray();
					var str_objids = str_entities.Select(entity => entity.objId).ToArray();
					var structurePrefabs = str_entities.Select(entity => ((StructureObject)((StructureEntity)entity).data).StructurePrefab).ToArray();
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateStructurePrefabUnity(str_objids, structurePrefabs, false);
					break;
				case EntityHandleTool.StructureSizeXY:
					var str_xy_entities = transformEntities.Where(entity => entity is StructureEntity).ToArray();
					var str_xy_objids = str_xy_entities.Select(entity => entity.objId).ToArray();
					var xy_structurePrefabs = str_xy_entities.Select(entity => ((StructureObject)((StructureEntity)entity).data).StructurePrefab).ToArray();
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateStructurePrefabUnity(str_xy_objids, xy_structurePrefabs, false);
					break;
			}
		}

		/// <summary>
		/// Same tool-to-update mapping as HandleEndDrag, called repeatedly during the drag with the
		/// in-progress flag set to true.
		/// </summary>
		private void HandleDrag(BaseHandle baseHandle, List<TransformEntity> transformEntities) {
			switch (baseHandle.Tool) {
				case EntityHandleTool.GeneralMove:
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_CenterUnity(transformEntities.ToArray(), true);
					break;
				case EntityHandleTool.GeneraRotate:
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_RotationUnity(transformEntities.ToArray(), true);
					break;
				case EntityHandleTool.GeneraScale:
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_ScaleUnity(transformEntities.ToArray(), true);
					break;
				case EntityHandleTool.GeneraRect:
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_RectUnity(transformEntities.ToArray(), true);
					break;
				case EntityHandleTool.ContentsOutLineRect:
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_RectUnity(transformEntities.ToArray(), true);
					break;
				case EntityHandleTool.Cube:
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_RectUnity(transformEntities.ToArray(), true);
					break;
				case EntityHandleTool.Cylinder:
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_CircleUnity(transformEntities.ToArray(), true);
					break;
				case EntityHandleTool.StructureSize:
					var str_entities = transformEntities.Where(entity => entity is StructureEntity).ToArray();
					var str_objids = str_entities.Select(entity => entity.objId).ToArray();
					var structurePrefabs = str_entities.Select(entity => ((StructureObject)((StructureEntity)entity).data).StructurePrefab).ToArray();
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateStructurePrefabUnity(str_objids, structurePrefabs, true);
					break;
				case EntityHandleTool.StructureSizeXY:
					var str_xy_entities = transformEntities.Where(entity => entity is StructureEntity).ToArray();
					var str_xy_objids = str_xy_entities.Select(entity => entity.objId).ToArray();
					var xy_structurePrefabs = str_xy_entities.Select(entity => ((StructureObject)((StructureEntity)entity).data).StructurePrefab).ToArray();
					ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateStructurePrefabUnity(str_xy_objids, xy_structurePrefabs, true);
					break;
			}
		}

		/// <summary>
		/// Every stage receives the same origin, the handle's current position. With three stages
		/// and the handle at (1,0,2), the array holds three copies of (1,0,2). With no stages
		/// nothing is sent.
		/// </summary>
		private void OriginDrag(BaseHandle baseHandle, List<TransformEntity> transformEntities) {
			var stages = EntityManager.Instance.Get(ObjectTypes.Stage);
			if (stages == null || stages.Length < 1) {
				return;
			}

			var origins = new Vector3[stages.Length];
			for (int i = 0; i < stages.Length; i++) {
				origins[i] = baseHandle.Position;
			}

			ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateStage_UserCoordinateUnity(stages, origins, () => {
				// Because the floor drag does not cache the node information of all objects, 
				// you can only modify the shared memory information of all objects again. 
				// In order to avoid system blocking, 
				// the floor drag will temporarily not modify the shared memory information of other objects.
			});
		}

		/// <summary>
		/// Builds the stage origins as OriginDrag does. Once the stages are updated, the callback
		/// pushes the centers of the dragged entities, passing true.
		/// </summary>
		private void OriginDragEnd(BaseHandle baseHandle, List<TransformEntity> transformEntities) {
			var stages = EntityManager.Instance.Get(ObjectTypes.Stage);
			if (stages == null || stages.Length < 1) {
				return;
			}

			var origins = new Vector3[stages.Length];
			for (int i = 0; i < stages.Length; i++) {
				origins[i] = baseHandle.Position;
			}

			ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateStage_UserCoordinateUnity(stages, origins, () => {
                ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateConfigInfo_CenterUnity(transformEntities.ToArray(), true);
			});
		}

		/// <summary>
		/// A missing handle (Unity's bool conversion is false for null or destroyed objects) yields
		/// tool value 0. The new state is pushed to every active view.
		/// </summary>
		private void MouseHandle(BaseHandle baseHandle, bool value) {
			isMouseOnHandle = value;

			currentHandleType = (EntityHandleTool)(baseHandle ? baseHandle.Tool : 0);
			if (EnableView != null) {
				foreach (IView view in EnableView) {
					view.OnMouseHandle(currentHandleType, isMouseOnHandle);
				}
			}
		}

		/// <summary>
		/// Add View
		/// </summary>
		/// <param name="viewType"></param>
		/// <param name="view"></param>
		private void AddView(ViewType viewType, IView view) {
			// view.Init runs on each add, so adding the same view twice initializes it twice.
			if (viewDic.ContainsKey(viewType)) {
				viewDic[viewType].Add(view);
			} else {
				List<IView> list = new List<IView>();
				list.Add(view);
				viewDic.Add(viewType, list);
			}

			//IView initialization under ViewType
			view.Init();
		}

		/// <summary>
		/// Remove View.
		/// </summary>
		/// <param name="view"></param>
		private void RemoveView(IView view) {
			// Removes the view from the first list that contains it and releases it once. A view
			// that is not registered is neither removed nor released.
			foreach (var list in viewDic.Values) {
				if (list.Contains(view)) {
					list.Remove(view);
					view.Release();
					return;
				}
			}
		}

		/// <summary>
		/// Raycasts through every EventSystem raycaster at the mouse position and checks only the
		/// topmost hit. A hit named "SceneWindow" counts as not over UI, so clicks on the scene
		/// viewport get through, while any other hit blocks. With no hits the result is false.
		/// </summary>
		private bool IsPointerOverUIObject() {
			PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
			eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			List<RaycastResult> results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
			if (results.Count > 0) {
				if (results[0].gameObject.name.Equals("SceneWindow")) {
					return false;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Update Event
		/// </summary>
		private void TickEvent() {
			AnyMouse();
			AnyKey();

			if (EnableView != null) {
				foreach (IView view in EnableView) {
					view.Tick();
				}
			}
		}
		
		/// <summary>
		/// Order matters. Movement, the Q/Alt state, left-up and both right-button events are
		/// processed before the Q/Alt gate, so only left-down is suppressed while either key is
		/// held. Right-up is skipped while RuntimeSceneInput reports a drag, and both down events
		/// are skipped over UI. Left-down is also skipped while the scene gizmo is the active tool.
		/// </summary>
		private void AnyMouse() {
			if (lockMouse) {
				return;
			}

			if (m_editor.Input.GetAxis(InputAxis.X) != 0 || m_editor.Input.GetAxis(InputAxis.Y) != 0) {
				OnMouseMoving(m_editor.Input.GetPointerXY(0));
			}

			//special button: Move the screen
			if (m_editor.Input.GetKeyDown(KeyCode.Q)) {
				KeyCode_Q = true;
			}

			if (m_editor.Input.GetKeyUp(KeyCode.Q)) {
				KeyCode_Q = false;
			}

			if (m_editor.Input.GetKeyDown(KeyCode.LeftAlt)) {
				KeyCode_LeftAlt = true;
			}

			if (m_editor.Input.GetKeyUp(KeyCode.LeftAlt)) {
				KeyCode_LeftAlt = false;
			}

			if (m_editor.Input.GetPointerUp(0)) {
				OnMouseButtonLeftUp(m_editor.Input.GetPointerXY(0));
			}

			if (m_editor.Input.GetPointerUp(1)) {
				if (!RuntimeSceneInput.isDrag) {
					OnMouseButtonRightUp(m_editor.Input.GetPointerXY(0));
				}
			}

			if (m_editor.Input.GetPointerDown(1)) {
				if (!IsPointerOverUIObject()) {
					OnMouseButtonRightDown(m_editor.Input.GetPointerXY(0));
				}
			}

			if (KeyCode_Q || KeyCode_LeftAlt) {
				return;
			}

			if (m_editor.Input.GetPointerDown(0)) {
				if (!IsPointerOverUIObject()) {
					if (m_editor.Tools.ActiveTool != m_sceneGizmo) {
						OnMouseButtonLeftDown(m_editor.Input.GetPointerXY(0));
					}
				}
			}
		}

		/// <summary>
		/// The setters call this only when a state changes. Example: Q down calls ExitView, Alt
		/// down calls ExitView again, Q up does nothing because Alt is still held, and Alt up calls
		/// EnterView with null data.
		/// </summary>
		private void SpecialKeysFuntion() {
			if (KeyCode_Q || KeyCode_LeftAlt) {
				if (EnableView != null) {
					foreach (IView view in EnableView) {
						view.ExitView(viewType);
					}
				}
			}

			if (KeyCode_Q == false && KeyCode_LeftAlt == false) {
				if (EnableView != null) {
					foreach (IView view in EnableView) {
						view.EnterView(viewType, null);
					}
				}
			}
		}

		/// <summary>
		/// Reads UnityEngine.Input directly rather than the editor's input, and is not gated by
		/// LockMouse or by Q/Alt.
		/// </summary>
		private void AnyKey() {
			for (int i = 0; i < keyCodes.Count; i++) {
				if (Input.GetKeyDown(keyCodes[i])) {
					KeyDown(keyCodes[i]);
				}

				if (Input.GetKeyUp(keyCodes[i])) {
					KeyUp(keyCodes[i]);
				}
			}
		}

		private void KeyDown(KeyCode keyCode) {
			if (EnableView != null) {
				foreach (IView view in EnableView) {
					view.KeyDown(keyCode);
				}
			}
		}

		private void KeyUp(KeyCode keyCode) {
			if (EnableView != null) {
				foreach (IView view in EnableView) {
					view.KeyUp(keyCode);
				}
			}
		}

		/// <summary>
		/// Reports whether the key is currently held, not whether it was pressed this frame.
		/// </summary>
		public bool HasKey(KeyCode keyCode) {
			return Input.GetKey(keyCode);
		}

		private void OnMouseMoving(Vector3 pos) {
			if (EnableView != null) {
				foreach (IView view in EnableView) {
					view.OnMouseMoving(pos);
				}
			}
		}

		private void OnMouseButtonLeftDown(Vector3 pos) {
			if (EnableView != null) {
				foreach (IView view in EnableView) {
					view.OnMouseButtonLeftDown(pos);
				}
			}
		}

		private void OnMouseButtonLeftUp(Vector3 pos) {
			if (EnableView != null) {
				foreach (IView view in EnableView) {
					view.OnMouseButtonLeftUp(pos);
				}
			}
		}

		private void OnMouseButtonRightDown(Vector3 pos) {
			if (EnableView != null) {
				foreach (IView view in EnableView) {
					view.OnMouseButtonRightDown(pos);
				}
			}
		}

		private void OnMouseButtonRightUp(Vector3 pos) {
			if (EnableView != null) {
				foreach (IView view in EnableView) {
					view.OnMouseButtonRightUp(pos);
				}
			}
		}

		/// <summary>
		/// The previous type's views are exited with the new type, then the new type's views are
		/// entered with the previous type and given the current handle state. An unregistered type
		/// leaves EnableView null but still becomes viewType. Entering the current type again exits
		/// and re-enters the same views.
		/// </summary>
		public void EnterView(ViewType m_viewType, Object data = null) {
			if (viewDic.ContainsKey(viewType)) {
				if (viewDic[viewType] != null) {
					foreach (IView view in viewDic[viewType]) {
						view.ExitView(m_viewType);
					}
				}
			}

			if (viewDic.ContainsKey(m_viewType)) {
				if (viewDic[m_viewType] != null) {
					foreach (IView view in viewDic[m_viewType]) {
						view.EnterView(viewType, data);
						view.OnMouseHandle(currentHandleType, isMouseOnHandle);
					}

					EnableView = viewDic[m_viewType];
				} else {
					EnableView = null;
				}
			} else {
				EnableView = null;
			}

			viewType = m_viewType;
		}

		/// <summary>
		/// Views hear about the focus change first. On regaining focus, Q and Alt are cleared
		/// through their setters, which resets the tool to None and re-enters the views if either
		/// key was marked as held. isMouseOnHandle is reset here but not pushed to the views.
		/// </summary>
		public void OnApplicationFocus(bool focus) {
			if (EnableView != null) {
				EnableView.ForEach((view) => { view.OnApplicationFocus(focus); });
			}

			if (focus) {
				isMouseOnHandle = false;
				KeyCode_Q = false;
				KeyCode_LeftAlt = false;
			}
		}
	}
}
