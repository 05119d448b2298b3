/*
 * HandleEditor is a scene-wide MonoBehaviour that owns a fixed set of Battlehub BaseHandle gizmos
 * and picks one current handle for the selected TransformEntity objects, plus a separate origin
 * handle and two distance-point handles. AddTarget, RemoveTarget and ChangeControlHandle all lead
 * to changeControlHandle. It intersects the RuntimeTool keys of every selected entity's ToolDic,
 * maps the requested tool to the one EntityHandleTool all entities agree on, activates the
 * matching handle and aims it at the selection's transforms. Drag callbacks, wired in Start and
 * removed in OnDestroy, are forwarded to each entity, to the public UnityEvents and to
 * ShareMemoryMsgManager messages. Dragging the origin moves the entity root through EntityManager
 * while the distance points are detached; afterwards they are reattached at their old local
 * positions and the distance is sent again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Battlehub.RTCommon;
using UnityEngine;
using UnityEngine.Events;

namespace LorviZa.View3D
{
    /// <summary>
    /// ハンドラクラス
    /// </summary>
    public class HandleEditor : MonoBehaviour
    {
        /// <summary> 位置・回転・拡大縮小ハンドル </summary>
        public UnityEvent<BaseHandle, List<TransformEntity>> OnHandleBeginDrag = new UnityEvent<BaseHandle, List<TransformEntity>>();
        /// <summary>
        /// These three events are raised from the general handles' drag callbacks with the handle
        /// and the live selection list itself, not a copy, so a listener that keeps the list sees
        /// later AddTarget or RemoveTarget changes.
        /// </summary>
        public UnityEvent<BaseHandle, List<TransformEntity>> OnHandleDrag = new UnityEvent<BaseHandle, List<TransformEntity>>();
        public UnityEvent<BaseHandle, List<TransformEntity>> OnHandleEndDrag = new UnityEvent<BaseHandle, List<TransformEntity>>();

        /// <summary>
        /// For origin drags, OnOriginDrag receives null instead of a list, and OnOriginEndDrag
        /// receives a fresh list of every TransformEntity in EntityManager.EntityList rather than
        /// the selection; OnOriginBeginDrag is not raised by this class.
        /// </summary>
        public UnityEvent<BaseHandle, List<TransformEntity>> OnOriginBeginDrag = new UnityEvent<BaseHandle, List<TransformEntity>>();
        public UnityEvent<BaseHandle, List<TransformEntity>> OnOriginDrag = new UnityEvent<BaseHandle, List<TransformEntity>>();
        public UnityEvent<BaseHandle, List<TransformEntity>> OnOriginEndDrag = new UnityEvent<BaseHandle, List<TransformEntity>>();
        /// <summary>
        /// Relays every managed handle's own OnMouseHandle, including the false that
        /// RefreshControlHandle raises when it hides the current handle.
        /// </summary>
        public UnityEvent<BaseHandle, bool> OnMouseHandle = new UnityEvent<BaseHandle, bool>();

        /// <summary>
        /// Assigned in Awake; if several HandleEditor objects exist, the last one to wake is the
        /// one Instance returns.
        /// </summary>
        private static HandleEditor _instance;
        /// <summary>
        /// Created lazily by OnHandleChanged; changeControlHandle invokes the field with ?. so it
        /// is safe before Start, and after Start it always exists because AddListenerHandle
        /// registers through the property.
        /// </summary>
        private UnityEvent<RuntimeTool, RuntimeTool> onHandleChanged;
        private BaseHandle currentHandle;
        /// <summary>
        /// ChangeControlHandle shifts CurrenTool into OldTool before storing the new tool, but
        /// AddTarget and RemoveTarget reuse CurrenTool without shifting, so OnHandleChanged keeps
        /// reporting the OldTool of the last explicit tool change.
        /// </summary>
        private RuntimeTool CurrenTool;
        private RuntimeTool OldTool;

        /// <summary>
        /// AddListenerHandle, Start and the origin drag methods dereference these twelve handles
        /// without null checks, so every one must be assigned in the inspector; only the Set…Handle
        /// helpers check for null.
        /// </summary>
        [SerializeField] private BaseHandle generalPositionHandle;
        [SerializeField] private BaseHandle generalRotationHandle;
        [SerializeField] private BaseHandle generalScaleHandle;
        [SerializeField] private BaseHandle generalRectHandle;
        [SerializeField] private BaseHandle generalSizeHandle;
        [SerializeField] private BaseHandle sizeXYHandle;
        [SerializeField] private BaseHandle originHandle;
        [SerializeField] private BaseHandle contentsOutlineRectHandle;
        [SerializeField] private BaseHandle cubeHandle;
        [SerializeField] private BaseHandle cylinderHandle;
        [SerializeField] private BaseHandle disPoint1Handle;
        [SerializeField] private BaseHandle disPoint2Handle;

        /// <summary>目標リスト</summary>
        private List<TransformEntity> selectionTransformEntity = new List<TransformEntity>();
        /// <summary>
        /// Each backing field pairs with a property whose setter first applies the value to its
        /// handle and then stores it, so the getter reports the last value assigned, not what the
        /// user did with the handle since.
        /// </summary>
        private bool _isShowOrigin = false;
        private bool _isMoveOrigin = false;
        private bool _isShowDisPoint1 = false;
        private bool _isShowDisPoint2 = false;
        /// <summary>
        /// These cached positions are not updated when the user drags the handles, so after a drag
        /// the getters can differ from the handles' real positions.
        /// </summary>
        private Vector3 _setOriginPos = Vector3.zero;
        private Vector3 _setDisPoint1Pos = Vector3.zero;
        private Vector3 _setDisPoint2Pos = Vector3.zero;

        public static HandleEditor Instance
        {
            get { return getInstance(); }
        }

        private static HandleEditor getInstance()
        {
            return _instance;
        }

        public UnityEvent<RuntimeTool, RuntimeTool> OnHandleChanged
        {
            get
            {
                // Lazy creation lets outside code subscribe before Start has registered this
                // class's own listener.
                if (onHandleChanged == null)
                {
                    onHandleChanged = new UnityEvent<RuntimeTool, RuntimeTool>();
                }
                return onHandleChanged;
            }
        }

        public BaseHandle CurrentHandle
        {
            get { return currentHandle; }
        }

        /// <summary>
        /// Setting this toggles originHandle's GameObject active state and stores the value even
        /// when originHandle is unassigned.
        /// </summary>
        public bool isShowOrigin
        {
            get { return _isShowOrigin; }
            set
            {
                SetOriginHandle(value);
                _isShowOrigin = value;
            }
        }

        /// <summary>
        /// Assigning a value copies it straight into originHandle.lockHandle, so setting true sets
        /// the lock flag to true.
        /// </summary>
        public bool isMoveOrigin
        {
            get { return _isMoveOrigin; }
            set
            {
                SetOriginState(value);
                _isMoveOrigin = value;
            }
        }

        /// <summary>
        /// Setting this moves originHandle through the same begin/end steps as a user drag, so the
        /// entity root moves and the distance is resent, but without the shared-memory
        /// OriginBeginDrag/OriginEndDrag messages.
        /// </summary>
        public Vector3 setOriginPos
        {
            get { return _setOriginPos; }
            set
            {
                SetOriginHandlePos(value);
                _setOriginPos = value;
            }
        }

        /// <summary>
        /// Only toggles the first distance point's GameObject; no distance message is sent.
        /// </summary>
        public bool IsShowDisPoint1
        {
            get { return _isShowDisPoint1; }
            set
            {
                SetDisPoint1Handle(value);
                _isShowDisPoint1 = value;
            }
        }

        public bool IsShowDisPoint2
        {
            get { return _isShowDisPoint2; }
            set
            {
                SetDisPoint2Handle(value);
                _isShowDisPoint2 = value;
            }
        }

        /// <summary>
        /// The value is applied as localPosition, which is relative to EntityRoot after Start
        /// reparents the point; begin/end drag messages are sent around it, but no distance update,
        /// since that is only sent from the Drag callbacks.
        /// </summary>
        public Vector3 SetDisPoint1Pos
        {
            get { return _setDisPoint1Pos; }
            set
            {
                SetDisPoint1HandlePos(value);
                _setDisPoint1Pos = value;
            }
        }

        public Vector3 SetDisPoint2Pos
        {
            get { return _setDisPoint2Pos; }
            set
            {
                SetDisPoint2HandlePos(value);
                _setDisPoint2Pos = value;
            }
        }

        /// <summary>
        /// Handleの種類を変更します。
        /// </summary>
        /// <param name="handleType"></param>
        public bool ChangeControlHandle(RuntimeTool handleType)
        {
            // The old tool is recorded before the change so the OnHandleChanged event raised
            // inside changeControlHandle can report the pair (old, new); the return value is true
            // on every path of changeControlHandle.
            OldTool = CurrenTool;
            CurrenTool = handleType;
            return changeControlHandle(handleType);
        }

        /// <summary>
        /// EntityHandleToolに対応するハンドルを取得します。
        /// </summary>
        /// <param name="handleTool"></param>
        /// <returns></returns>
        public BaseHandle GetEntityHandleTool(EntityHandleTool handleTool)
        {
            // Uses the same mapping as the switch in changeControlHandle; None and any value not
            // listed give null, and the origin and distance-point handles cannot be reached
            // through it.
            BaseHandle baseHandle = null;
            switch (handleTool)
            {
                case EntityHandleTool.None:
                    baseHandle = null;
                    break;
                case EntityHandleTool.GeneralMove:
                    baseHandle = generalPositionHandle;
                    break;
                case EntityHandleTool.GeneraRotate:
                    baseHandle = generalRotationHandle;
                    break;
                case EntityHandleTool.GeneraScale:
                    baseHandle = generalScaleHandle;
                    break;
                case EntityHandleTool.GeneraRect:
                    baseHandle = generalRectHandle;
                    break;
                case EntityHandleTool.StructureSize:
                    baseHandle = generalSizeHandle;
                    break;
                case EntityHandleTool.StructureSizeXY:
                    baseHandle = sizeXYHandle;
                    break;
                case EntityHandleTool.ContentsOutLineRect:
                    baseHandle = contentsOutlineRectHandle;
                    break;
                case EntityHandleTool.Cube:
                    baseHandle = cubeHandle;
                    break;
                case EntityHandleTool.Cylinder:
                    baseHandle = cylinderHandle;
                    break;
            }
            return baseHandle;
        }

        /// <summary>
        /// RuntimeHandleToolを変更します。
        /// </summary>
        /// <param name="handleType"></param>
        private bool changeControlHandle(RuntimeTool handleType)
        {
            // Stays None when the selection is empty, which makes the switch below clear
            // currentHandle.
            EntityHandleTool entityHandleTool = EntityHandleTool.None;
            if (selectionTransformEntity != null && selectionTransformEntity.Count > 0)
            {
                // Each entity contributes the array of its ToolDic keys, and GetCommonMembers
                // intersects them; for example keys {Move, Rotate} and {Move} give {Move}, so only
                // tools every selected entity supports remain.
                RuntimeTool[] runtimeToolList = GetCommonMembers<RuntimeTool>(selectionTransformEntity.Select((entity) =>
                {
                    List<RuntimeTool> toolList = new List<RuntimeTool>();
                    foreach (RuntimeTool runtimeTool in entity.ToolDic.Keys)
                    {
                        toolList.Add(runtimeTool);
                    }
                    return toolList.ToArray();
                }).ToArray());

                // GetCommonMembers never returns null, so this effectively asks whether every
                // selected entity supports handleType; if any does not, no handle is shown.
                if (runtimeToolList != null && !runtimeToolList.Contains(handleType))
                {
                    entityHandleTool = EntityHandleTool.None;
                }
                else
                {
                    // Every entity contributes a one-element array holding what its ToolDic maps
                    // handleType to. The intersection has one element when all agree and is empty
                    // when they differ; for example GeneralMove and Cube give an empty result, so
                    // the selection gets no handle.
                    EntityHandleTool[] entityHandleToolArray = GetCommonMembers<EntityHandleTool>(selectionTransformEntity.Select((entity) =>
                    {
                        List<EntityHandleTool> entityHandleToolList = new List<EntityHandleTool>();
                        entityHandleToolList.Add(entity.ToolDic[handleType]);
                        return entityHandleToolList.ToArray();
                    }).ToArray());
                    entityHandleTool = entityHandleToolArray.Length == 1 ? entityHandleToolArray[0] : EntityHandleTool.None;
                }

                // If the required handle kind is already current, it is only retargeted, skipping
                // deactivation and the OnHandleChanged event; Cylinder is excluded, so a cylinder
                // selection always goes through the full deactivate, refresh and notify path.
                if (currentHandle != null && currentHandle.Tool == entityHandleTool && entityHandleTool != EntityHandleTool.Cylinder)
                {
                    RefreshControlHandle();
                    return true;
                }
            }

            // The previous handle is hidden before switching so two handles are never left active
            // by this method; with an empty selection execution reaches here with None, and
            // currentHandle becomes null.
            if (currentHandle != null)
            {
                currentHandle.gameObject.SetActive(false);
            }

            switch (entityHandleTool)
            {
                case EntityHandleTool.None:
                    currentHandle = null;
                    break;
                case EntityHandleTool.GeneralMove:
                    currentHandle = generalPositionHandle;
                    break;
                case EntityHandleTool.GeneraRotate:
                    currentHandle = generalRotationHandle;
                    break;
                case EntityHandleTool.GeneraScale:
                    currentHandle = generalScaleHandle;
                    break;
                case EntityHandleTool.GeneraRect:
                    currentHandle = generalRectHandle;
                    break;
                case EntityHandleTool.StructureSize:
                    currentHandle = generalSizeHandle;
                    break;
                case EntityHandleTool.StructureSizeXY:
                    currentHandle = sizeXYHandle;
                    break;
                case EntityHandleTool.ContentsOutLineRect:
                    currentHandle = contentsOutlineRectHandle;
                    break;
                case EntityHandleTool.Cube:
                    currentHandle = cubeHandle;
                    break;
                case EntityHandleTool.Cylinder:
                    currentHandle = cylinderHandle;
                    break;
            }
            // Targets are set and the handle shown before OnHandleChanged fires, so entities
            // notified through OnHandleChangeEvent see the new handle already aimed at them.
            RefreshControlHandle();
            onHandleChanged?.Invoke(OldTool, CurrenTool);
            return true;
        }

        /// <summary>
        /// ハンドルの再描画
        /// </summary>
        private void RefreshControlHandle()
        {
            try
            {
                // The handle is shown only when one is chosen and the selection is non-empty; with
                // an empty selection its Targets become an empty array, it is hidden, and its
                // OnMouseHandle is raised with false so hover state is reset.
                bool active = currentHandle != null && selectionTransformEntity.Count > 0;
                if (currentHandle != null)
                {
                    currentHandle.Targets = selectionTransformEntity.Select((entity) => entity.gameObject.transform).ToArray();
                    currentHandle.gameObject.SetActive(active);
                    if (!active)
                    {
                        currentHandle.OnMouseHandle?.Invoke(currentHandle, false);
                    }
                    else
                    {
                        currentHandle.Refresh();
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from assigning Targets or from Refresh is logged as a warning and
                // not rethrown, so the caller continues and may still raise OnHandleChanged.
                Debug.LogWarning(e.Message);
            }
        }

        public void RefreshHandle()
        {
            // Re-running ChangeControlHandle with the current tool also sets OldTool equal to
            // CurrenTool, so an OnHandleChanged raised from here reports the same tool as both old
            // and new.
            ChangeControlHandle(CurrenTool);
        }

        /// <summary>
        /// 機器追加
        /// </summary>
        /// <param name="transformEntity"></param>
        public void AddTarget(TransformEntity transformEntity)
        {
            // Null and already-selected entities are ignored without rebuilding the handle;
            // changeControlHandle is called directly, so OldTool is not shifted.
            if (transformEntity == null || selectionTransformEntity.Contains(transformEntity))
            {
                return;
            }
            selectionTransformEntity.Add(transformEntity);

            changeControlHandle(CurrenTool);
        }

        /// <summary>
        /// 機器削除
        /// </summary>
        /// <param name="transformEntity"></param>
        public void RemoveTarget(TransformEntity transformEntity)
        {
            if (transformEntity == null || !selectionTransformEntity.Contains(transformEntity))
            {
                return;
            }
            // Removing the last entity leaves the list empty, which skips the selection block,
            // hides the previous handle, sets currentHandle to null and still raises
            // OnHandleChanged.
            selectionTransformEntity.Remove(transformEntity);

            changeControlHandle(CurrenTool);
        }

        /// <summary>
        /// 機器全削除
        /// </summary>
        public void ClearSelection()
        {
            // Unlike RemoveTarget this only refreshes: currentHandle is kept but emptied and
            // hidden, and OnHandleChanged is not raised, so the next AddTarget with the same tool
            // takes the retarget shortcut in changeControlHandle.
            selectionTransformEntity.Clear();

            RefreshControlHandle();
        }

        /// <summary>
        /// SimulationLayout原点のアクティブを変更
        /// </summary>
        /// <param name="active"></param>
        private void SetOriginHandle(bool active)
        {
            // The null checks in this and the following helpers turn calls into no-ops when a
            // handle is not assigned.
            if (originHandle != null)
            {
                originHandle.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// 測距点１のアクティブを変更
        /// </summary>
        /// <param name="active"></param>
        private void SetDisPoint1Handle(bool active)
        {
            if (disPoint1Handle != null)
            {
                disPoint1Handle.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// 測距点２のアクティブを変更
        /// </summary>
        /// <param name="active"></param>
        private void SetDisPoint2Handle(bool active)
        {
            if (disPoint2Handle != null)
            {
                disPoint2Handle.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// SimulationLayout原点のロック状態を変更
        /// </summary>
        /// <param name="active"></param>
        private void SetOriginState(bool active)
        {
            if (originHandle != null)
            {
                originHandle.lockHandle = active;
            }
        }

        /// <summary>
        /// SimulationLayout原点位置を変更
        /// </summary>
        /// <param name="pos"></param>
        private void SetOriginHandlePos(Vector3 pos)
        {
            if (originHandle != null)
            {
                // Wrapping the position change in the State begin/end pair repeats a user drag's
                // effects on the entity root and distance points without sending the shared-memory
                // drag messages.
                OnOriginBeginDragEventState(originHandle);
                originHandle.Position = pos;
                OnOriginEndDragEventState(originHandle);
            }
        }

        /// <summary>
        /// 測距点１の位置を変更
        /// </summary>
        /// <param name="pos"></param>
        private void SetDisPoint1HandlePos(Vector3 pos)
        {
            if (disPoint1Handle != null)
            {
                OnDisPoint1BeginDragEvent(disPoint1Handle);
                // Local position is used because Start parents the distance points under
                // EntityRoot, so the value is relative to the root.
                disPoint1Handle.transform.localPosition = pos;
                OnDisPoint1EndDragEvent(disPoint1Handle);
            }
        }

        /// <summary>
        /// 測距点２の位置を変更
        /// </summary>
        /// <param name="pos"></param>
        private void SetDisPoint2HandlePos(Vector3 pos)
        {
            if (disPoint2Handle != null)
            {
                OnDisPoint2BeginDragEvent(disPoint2Handle);
                disPoint2Handle.transform.localPosition = pos;
                OnDisPoint2EndDragEvent(disPoint2Handle);
            }
        }

        /// <summary>
        /// 測距点のロック状態を変更
        /// </summary>
        /// <param name="active"></param>
        private void SetDisPointState(bool active)
        {
            // Applies the same lock flag to both distance points; each is skipped independently
            // when unassigned.
            if (disPoint1Handle != null)
            {
                disPoint1Handle.lockHandle = active;
            }

            if (disPoint2Handle != null)
            {
                disPoint2Handle.lockHandle = active;
            }
        }

        /// <summary>
        /// ハンドルのイベント登録
        /// </summary>
        private void AddListenerHandle()
        {
            // Every general handle gets the same three drag listeners, with Drop treated as end of
            // drag, so they all share one selection-driven pipeline; the origin and distance
            // points get their own handlers.
            generalPositionHandle.BeforeDrag.AddListener(OnHandleBeginDragEvent);
            generalPositionHandle.Drop.AddListener(OnHandleEndDragEvent);
            generalPositionHandle.Drag.AddListener(OnHandleDragEvent);
            generalPositionHandle.OnMouseHandle.AddListener(OnMouseHandleEvent);

            generalRotationHandle.BeforeDrag.AddListener(OnHandleBeginDragEvent);
            generalRotationHandle.Drop.AddListener(OnHandleEndDragEvent);
            generalRotationHandle.Drag.AddListener(OnHandleDragEvent);
            generalRotationHandle.OnMouseHandle.AddListener(OnMouseHandleEvent);

            generalScaleHandle.BeforeDrag.AddListener(OnHandleBeginDragEvent);
            generalScaleHandle.Drop.AddListener(OnHandleEndDragEvent);
            generalScaleHandle.Drag.AddListener(OnHandleDragEvent);
            generalScaleHandle.OnMouseHandle.AddListener(OnMouseHandleEvent);

            generalRectHandle.BeforeDrag.AddListener(OnHandleBeginDragEvent);
            generalRectHandle.Drop.AddListener(OnHandleEndDragEvent);
            generalRectHandle.Drag.AddListener(OnHandleDragEvent);
            generalRectHandle.OnMouseHandle.AddListener(OnMouseHandleEvent);

            generalSizeHandle.BeforeDrag.AddListener(OnHandleBeginDragEvent);
            generalSizeHandle.Drop.AddListener(OnHandleEndDragEvent);
            generalSizeHandle.Drag.AddListener(OnHandleDragEvent);
            generalSizeHandle.OnMouseHandle.AddListener(OnMouseHandleEvent);

            sizeXYHandle.BeforeDrag.AddListener(OnHandleBeginDragEvent);
            sizeXYHandle.Drop.AddListener(OnHandleEndDragEvent);
            sizeXYHandle.Drag.AddListener(OnHandleDragEvent);
            sizeXYHandle.OnMouseHandle.AddListener(OnMouseHandleEvent);

            contentsOutlineRectHandle.BeforeDrag.AddListener(OnHandleBeginDragEvent);
            contentsOutlineRectHandle.Drop.AddListener(OnHandleEndDragEvent);
            contentsOutlineRectHandle.Drag.AddListener(OnHandleDragEvent);
            contentsOutlineRectHandle.OnMouseHandle.AddListener(OnMouseHandleEvent);

            cubeHandle.BeforeDrag.AddListener(OnHandleBeginDragEvent);
            cubeHandle.Drop.AddListener(OnHandleEndDragEvent);
            cubeHandle.Drag.AddListener(OnHandleDragEvent);
            cubeHandle.OnMouseHandle.AddListener(OnMouseHandleEvent);

            cylinderHandle.BeforeDrag.AddListener(OnHandleBeginDragEvent);
            cylinderHandle.Drop.AddListener(OnHandleEndDragEvent);
            cylinderHandle.Drag.AddListener(OnHandleDragEvent);
            cylinderHandle.OnMouseHandle.AddListener(OnMouseHandleEvent);

            originHandle.BeforeDrag.AddListener(OnOriginBeginDragEvent);
            originHandle.Drop.AddListener(OnOriginEndDragEvent);
            originHandle.Drag.AddListener(OnOriginDragEvent);
            originHandle.OnMouseHandle.AddListener(OnMouseHandleEvent);

            disPoint1Handle.BeforeDrag.AddListener(OnDisPoint1BeginDragEvent);
            disPoint1Handle.Drop.AddListener(OnDisPoint1EndDragEvent);
            disPoint1Handle.Drag.AddListener(OnDisPoint1DragEvent);
            disPoint1Handle.OnMouseHandle.AddListener(OnMouseHandleEvent);

            disPoint2Handle.BeforeDrag.AddListener(OnDisPoint2BeginDragEvent);
            disPoint2Handle.Drop.AddListener(OnDisPoint2EndDragEvent);
            disPoint2Handle.Drag.AddListener(OnDisPoint2DragEvent);
            disPoint2Handle.OnMouseHandle.AddListener(OnMouseHandleEvent);

            // Registering through the property creates onHandleChanged, so entity notification on
            // tool changes is active from Start on.
            OnHandleChanged.AddListener(OnHandleChangeEvent);
        }

        /// <summary>
        /// ハンドルのイベント削除
        /// </summary>
        private void RemoveListenerHandle()
        {
            // Must mirror AddListenerHandle exactly; any listener added there but not removed here
            // stays attached to the handle after this object is destroyed.
            generalPositionHandle.BeforeDrag.RemoveListener(OnHandleBeginDragEvent);
            generalPositionHandle.Drop.RemoveListener(OnHandleEndDragEvent);
            generalPositionHandle.Drag.RemoveListener(OnHandleDragEvent);
            generalPositionHandle.OnMouseHandle.RemoveListener(OnMouseHandleEvent);

            generalRotationHandle.BeforeDrag.RemoveListener(OnHandleBeginDragEvent);
            generalRotationHandle.Drop.RemoveListener(OnHandleEndDragEvent);
            generalRotationHandle.Drag.RemoveListener(OnHandleDragEvent);
            generalRotationHandle.OnMouseHandle.RemoveListener(OnMouseHandleEvent);

            generalScaleHandle.BeforeDrag.RemoveListener(OnHandleBeginDragEvent);
            generalScaleHandle.Drop.RemoveListener(OnHandleEndDragEvent);
            generalScaleHandle.Drag.RemoveListener(OnHandleDragEvent);
            generalScaleHandle.OnMouseHandle.RemoveListener(OnMouseHandleEvent);

            generalRectHandle.BeforeDrag.RemoveListener(OnHandleBeginDragEvent);
            generalRectHandle.Drop.RemoveListener(OnHandleEndDragEvent);
            generalRectHandle.Drag.RemoveListener(OnHandleDragEvent);
            generalRectHandle.OnMouseHandle.RemoveListener(OnMouseHandleEvent);

            generalSizeHandle.BeforeDrag.RemoveListener(OnHandleBeginDragEvent);
            generalSizeHandle.Drop.RemoveListener(OnHandleEndDragEvent);
            generalSizeHandle.Drag.RemoveListener(OnHandleDragEvent);
            generalSizeHandle.OnMouseHandle.RemoveListener(OnMouseHandleEvent);

            sizeXYHandle.BeforeDrag.RemoveListener(OnHandleBeginDragEvent);
            sizeXYHandle.Drop.RemoveListener(OnHandleEndDragEvent);
            sizeXYHandle.Drag.RemoveListener(OnHandleDragEvent);
            sizeXYHandle.OnMouseHandle.RemoveListener(OnMouseHandleEvent);

            contentsOutlineRectHandle.BeforeDrag.RemoveListener(OnHandleBeginDragEvent);
            contentsOutlineRectHandle.Drop.RemoveListener(OnHandleEndDragEvent);
            contentsOutlineRectHandle.Drag.RemoveListener(OnHandleDragEvent);
            contentsOutlineRectHandle.OnMouseHandle.RemoveListener(OnMouseHandleEvent);

            cubeHandle.BeforeDrag.RemoveListener(OnHandleBeginDragEvent);
            cubeHandle.Drop.RemoveListener(OnHandleEndDragEvent);
            cubeHandle.Drag.RemoveListener(OnHandleDragEvent);
            cubeHandle.OnMouseHandle.RemoveListener(OnMouseHandleEvent);

            cylinderHandle.BeforeDrag.RemoveListener(OnHandleBeginDragEvent);
            cylinderHandle.Drop.RemoveListener(OnHandleEndDragEvent);
            cylinderHandle.Drag.RemoveListener(OnHandleDragEvent);
            cylinderHandle.OnMouseHandle.RemoveListener(OnMouseHandleEvent);

            originHandle.BeforeDrag.RemoveListener(OnOriginBeginDragEvent);
            originHandle.Drop.RemoveListener(OnOriginEndDragEvent);
            originHandle.Drag.RemoveListener(OnOriginDragEvent);
            originHandle.OnMouseHandle.RemoveListener(OnMouseHandleEvent);

            disPoint1Handle.BeforeDrag.RemoveListener(OnDisPoint1BeginDragEvent);
            disPoint1Handle.Drop.RemoveListener(OnDisPoint1EndDragEvent);
            disPoint1Handle.Drag.RemoveListener(OnDisPoint1DragEvent);
            disPoint1Handle.OnMouseHandle.RemoveListener(OnMouseHandleEvent);

            disPoint2Handle.BeforeDrag.RemoveListener(OnDisPoint2BeginDragEvent);
            disPoint2Handle.Drop.RemoveListener(OnDisPoint2EndDragEvent);
            disPoint2Handle.Drag.RemoveListener(OnDisPoint2DragEvent);
            disPoint2Handle.OnMouseHandle.RemoveListener(OnMouseHandleEvent);

            OnHandleChanged.RemoveListener(OnHandleChangeEvent);
        }

        private void OnHandleDragEvent(BaseHandle handle)
        {
            // Entities receive CurrenTool, the RuntimeTool requested by the caller, together with
            // the handle, rather than the handle's EntityHandleTool.
            selectionTransformEntity.ForEach((entity) => entity.OnHandleDrag(CurrenTool, handle));
            OnHandleDrag?.Invoke(handle, selectionTransformEntity);
        }

        private void OnHandleBeginDragEvent(BaseHandle handle)
        {
            // 共有メモリへのメッセージを送信
            ShareMemoryMsgManager.Instance.HandleToolMsg.HandleBeginDragUnity(selectionTransformEntity, handle.Tool);

            // The shared-memory message is sent before entities handle the drag start, with the
            // handle's EntityHandleTool rather than CurrenTool.
            selectionTransformEntity.ForEach((entity) => entity.OnHandleBeforeDrag(CurrenTool, handle));
            OnHandleBeginDrag?.Invoke(handle, selectionTransformEntity);
        }

        private void OnHandleEndDragEvent(BaseHandle handle)
        {
            // 共有メモリへのメッセージを送信
            ShareMemoryMsgManager.Instance.HandleToolMsg.HandleEndDragUnity(selectionTransformEntity, handle.Tool);

            // Same order as begin drag: the shared-memory message first, then each entity, then
            // outside listeners.
            selectionTransformEntity.ForEach((entity) => entity.OnHandleEndDrag(CurrenTool, handle));
            OnHandleEndDrag?.Invoke(handle, selectionTransformEntity);
        }
        private void OnOriginDragEvent(BaseHandle handle)
        {
            // Only the handle's position is forwarded on each drag step; listeners of OnOriginDrag
            // receive null for the entity list.
            EntityManager.Instance.EntityRootMoving?.Invoke(handle.Position);
            OnOriginDrag?.Invoke(handle, null);
        }

        private void OnOriginBeginDragEvent(BaseHandle handle)
        {
            // 共有メモリへのメッセージを送信
            ShareMemoryMsgManager.Instance.HandleToolMsg.OriginBeginDragUnity();
            EntityManager.Instance.EntityRootBeginMove?.Invoke();
            // The points' local positions are saved and the points unparented; since assigning
            // transform.parent keeps the world position, they stay still in the world while the
            // root moves beneath them.
            disPoint1Handle.prevlocalPos = disPoint1Handle.gameObject.transform.localPosition;
            disPoint2Handle.prevlocalPos = disPoint2Handle.gameObject.transform.localPosition;
            disPoint1Handle.gameObject.transform.parent = null;
            disPoint2Handle.gameObject.transform.parent = null;
        }
        /// <summary>
        /// Same steps as OnOriginBeginDragEvent without the shared-memory message; used by
        /// SetOriginHandlePos for programmatic moves.
        /// </summary>
        private void OnOriginBeginDragEventState(BaseHandle handle)
        {
            EntityManager.Instance.EntityRootBeginMove?.Invoke();
            disPoint1Handle.prevlocalPos = disPoint1Handle.gameObject.transform.localPosition;
            disPoint2Handle.prevlocalPos = disPoint2Handle.gameObject.transform.localPosition;
            disPoint1Handle.gameObject.transform.parent = null;
            disPoint2Handle.gameObject.transform.parent = null;
        }
        private void OnOriginEndDragEvent(BaseHandle handle)
        {
            // 共有メモリへのメッセージを送信
            ShareMemoryMsgManager.Instance.HandleToolMsg.OriginEndDragUnity();
            EntityManager.Instance.EntityRootEndMove?.Invoke(handle.Position);
            // Collects every entity that is a TransformEntity, not just the selection, for
            // OnOriginEndDrag listeners.
            List<TransformEntity> transformEntityList = new List<TransformEntity>();
            EntityManager.Instance.EntityList.ForEach((entity) =>
            {
                if (entity is TransformEntity)
                {
                    transformEntityList.Add(entity as TransformEntity);
                }
            });
            OnOriginEndDrag?.Invoke(handle, transformEntityList);
            // Reparenting keeps the world position, and restoring the saved local positions then
            // moves the points so they keep the same offset from the root as before the drag.
            disPoint1Handle.gameObject.transform.parent = (EntityManager.Instance.EntityRoot.transform);
            disPoint2Handle.gameObject.transform.parent = (EntityManager.Instance.EntityRoot.transform);
            disPoint1Handle.gameObject.transform.localPosition = disPoint1Handle.prevlocalPos;
            disPoint2Handle.gameObject.transform.localPosition = disPoint2Handle.prevlocalPos;
            // The distance is measured in world space, while the message carries the points' local
            // positions; both are read after the restore so they reflect the final layout.
            float distance = Vector3.Distance(disPoint1Handle.gameObject.transform.position, disPoint2Handle.gameObject.transform.position);
            ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateStage_RangingUnity(disPoint1Handle.gameObject.transform.localPosition, disPoint2Handle.gameObject.transform.localPosition, distance);
        }
        private void OnOriginEndDragEventState(BaseHandle handle)
        {
            // Same end steps as OnOriginEndDragEvent without the shared-memory message, so the
            // OnOriginEndDrag event is still raised for programmatic moves.
            EntityManager.Instance.EntityRootEndMove?.Invoke(handle.Position);
            List<TransformEntity> transformEntityList = new List<TransformEntity>();
            EntityManager.Instance.EntityList.ForEach((entity) =>
            {
                if (entity is TransformEntity)
                {
                    transformEntityList.Add(entity as TransformEntity);
                }
            });
            OnOriginEndDrag?.Invoke(handle, transformEntityList);
            disPoint1Handle.gameObject.transform.parent = (EntityManager.Instance.EntityRoot.transform);
            disPoint2Handle.gameObject.transform.parent = (EntityManager.Instance.EntityRoot.transform);
            disPoint1Handle.gameObject.transform.localPosition = disPoint1Handle.prevlocalPos;
            disPoint2Handle.gameObject.transform.localPosition = disPoint2Handle.prevlocalPos;
            float distance = Vector3.Distance(disPoint1Handle.gameObject.transform.position, disPoint2Handle.gameObject.transform.position);
            ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateStage_RangingUnity(disPoint1Handle.gameObject.transform.localPosition, disPoint2Handle.gameObject.transform.localPosition, distance);
        }
        /// <summary>
        /// Sent on every drag step: both local positions and their world-space distance, for
        /// example points at world (0,0,0) and (3,4,0) give 5.
        /// </summary>
        private void OnDisPoint1DragEvent(BaseHandle handle)
        {
            float distance = Vector3.Distance(disPoint1Handle.gameObject.transform.position, disPoint2Handle.gameObject.transform.position);
            ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateStage_RangingUnity(disPoint1Handle.gameObject.transform.localPosition, disPoint2Handle.gameObject.transform.localPosition, distance);
        }
        /// <summary>
        /// Begin and end only send shared-memory messages; the distance is updated from the Drag
        /// callbacks.
        /// </summary>
        private void OnDisPoint1BeginDragEvent(BaseHandle handle)
        {
            // 共有メモリへのメッセージを送信
            ShareMemoryMsgManager.Instance.HandleToolMsg.DisPoint1BeginDragUnity();
        }
        private void OnDisPoint1EndDragEvent(BaseHandle handle)
        {
            // 共有メモリへのメッセージを送信
            ShareMemoryMsgManager.Instance.HandleToolMsg.DisPoint1EndDragUnity();
        }
        private void OnDisPoint2DragEvent(BaseHandle handle)
        {
            // Same computation as the first point's drag, so both points report the distance
            // identically whichever one moves.
            float distance = Vector3.Distance(disPoint1Handle.gameObject.transform.position, disPoint2Handle.gameObject.transform.position);
            ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateStage_RangingUnity(disPoint1Handle.gameObject.transform.localPosition, disPoint2Handle.gameObject.transform.localPosition, distance);
        }
        private void OnDisPoint2BeginDragEvent(BaseHandle handle)
        {
            // 共有メモリへのメッセージを送信
            ShareMemoryMsgManager.Instance.HandleToolMsg.DisPoint2BeginDragUnity();
        }
        private void OnDisPoint2EndDragEvent(BaseHandle handle)
        {
            // 共有メモリへのメッセージを送信
            ShareMemoryMsgManager.Instance.HandleToolMsg.DisPoint2EndDragUnity();
        }
        /// <summary>
        /// Forwards a handle's mouse-over state unchanged to this class's OnMouseHandle listeners.
        /// </summary>
        void OnMouseHandleEvent(BaseHandle handle, bool value)
        {
            OnMouseHandle?.Invoke(handle, value);
        }

        private void OnHandleChangeEvent(RuntimeTool oldTool, RuntimeTool currentTool)
        {
            // Entities in the current selection are told both tools; entities removed earlier are
            // not notified.
            selectionTransformEntity.ForEach((entity) => entity.OnHandleChange(oldTool, currentTool));
        }

        /// <summary>
        /// 配列の積を求める
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="arrays"></param>
        /// <returns></returns>
        private T[] GetCommonMembers<T>(params T[][] arrays)
        {
            // Null or no arrays give an empty array, which changeControlHandle reads as “tool not
            // supported”.
            if (arrays == null || arrays.Length == 0)
            {
                return new T[0];
            }

            // With one array Aggregate returns it unchanged, without removing duplicates; with
            // more, each Intersect keeps distinct common items in the first array's order, for
            // example {1,2,3}, {2,3}, {3,4} give {3}.
            return arrays.Aggregate((previous, next) => previous.Intersect(next).ToArray());
        }

        private void Awake()
        {
            // Awake runs before any Start in the scene, so other components can use Instance from
            // their Start.
            _instance = this;
        }

        // Start is called before the first frame update
        void Start()
        {
            // Handleのイベント登録
            AddListenerHandle();

            // Every handle starts hidden, matching the false defaults of the show flags; handles
            // appear only through selection changes or the show properties.
            generalPositionHandle.gameObject.SetActive(false);
            generalRotationHandle.gameObject.SetActive(false);
            generalScaleHandle.gameObject.SetActive(false);
            generalRectHandle.gameObject.SetActive(false);
            generalSizeHandle.gameObject.SetActive(false);
            sizeXYHandle.gameObject.SetActive(false);
            contentsOutlineRectHandle.gameObject.SetActive(false);
            cubeHandle.gameObject.SetActive(false);
            cylinderHandle.gameObject.SetActive(false);
            originHandle.gameObject.SetActive(false);
            disPoint1Handle.gameObject.SetActive(false);
            disPoint2Handle.gameObject.SetActive(false);
            // Parenting the distance points under EntityRoot makes their local positions
            // root-relative, which the origin drag restore and the position setters rely on.
            disPoint1Handle.gameObject.transform.parent = (EntityManager.Instance.EntityRoot.transform);
            disPoint2Handle.gameObject.transform.parent = (EntityManager.Instance.EntityRoot.transform);
        }

        private void OnDestroy()
        {
            // The selection is cleared while listeners are still attached, so the current handle
            // is hidden and emptied first; the handle references are then dropped.
            ClearSelection();
            RemoveListenerHandle();
            generalPositionHandle = null;
            generalRotationHandle = null;
            generalScaleHandle = null;
            generalRectHandle = null;
            generalSizeHandle = null;
            sizeXYHandle = null;
            contentsOutlineRectHandle = null;
            cubeHandle = null;
            cylinderHandle = null;
            originHandle = null;
            disPoint1Handle = null;
            disPoint2Handle = null;
        }

        // Update is called once per frame
        void Update()
        {

        }

        private void OnApplicationFocus(bool focus)
        {
            // When the application loses focus, any drag in progress on the current, origin or
            // distance-point handles is ended, so a drag interrupted by leaving the window does
            // not stay in the dragging state.
            if (focus == false)
            {
                // The check passes when either the current or the origin handle is set, and each
                // EndDrag call is still guarded individually with ?.
                if (currentHandle != null || originHandle != null)
                {
                    currentHandle?.EndDrag();
                    originHandle?.EndDrag();
                    disPoint1Handle?.EndDrag();
                    disPoint2Handle?.EndDrag();
                }
            }
        }
    }
}
