/*
 * Tracks which scene entities are selected and turns mouse input into selections, either with a
 * click ray or with a screen-space drag box. The input callbacks share press state: left-down
 * records the start point, Tick decides whether the press has become a drag and resizes the box,
 * and left-up picks click or drag selection. Each local selection route ends in
 * SetSelectionEntities, which updates entity highlight state, mirrors the set into the runtime
 * editor's selection and raises OnSelectionChanged. In request mode, clicks and drags send object
 * ids through the shared-memory messenger instead of selecting locally. Init must run before any
 * selection change, because it resolves the editor that is used to mirror them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using LorviZa.Model;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace LorviZa.View3D
{
  public class SelectionView : IView
  {
    /// <summary>
    /// Current selection, kept in the order the caller gave; null until it is first read through
    /// SelectionEntity or first changed.
    /// </summary>
    private BaseEntity[] selectionEntity;
    private Canvas canvas;
    private RectTransform dragRect;
    /// <summary>
    /// Gate for all selection changes and per-frame input handling; set by EnterView and cleared by
    /// ExitView and Release.
    /// </summary>
    private bool selectionSwitch;
    private UnityEngine.Vector2 startLocalPos;
    private UnityEngine.Vector2 endLocalPos;
    private UnityEngine.Vector2 startMousePos;
    private UnityEngine.Vector2 endMousePos;
    private UnityEngine.Events.UnityEvent<BaseEntity[]> _onSelectionChanged;
    private bool multipleChoiceSwitch = false;
    /// <summary>
    /// singleChoice enables click selection and multipleChoice enables drag selection; both start
    /// false, so mouse input selects nothing until OnMouseHandle sets them.
    /// </summary>
    private bool singleChoice = false;
    private bool multipleChoice = false;
    private bool isDragging = false;
    private bool isMouseDown = false;
    /// <summary>
    /// Time the pointer first moved past dragThreshold during the current press, with 0 meaning it
    /// has not yet.
    /// </summary>
    private float dragStartTime = 0;
    private EntityHandleTool m_tool;
    private bool m_mouseHandle = false;


    /// <summary>
    /// Read once when the view is constructed, unlike EnterView, which reads
    /// Boot.Instance.requestMode on each call.
    /// </summary>
    private bool requestMode = Boot.Instance.requestMode;
    /// <summary>
    /// dragThreshold is measured in canvas local units and dragMiniTime in seconds.
    /// </summary>
    private float dragThreshold = 0.1f;
    private float dragMiniTime = 0.1f;
    private Battlehub.RTCommon.IRTE m_editor;
    public UnityEvent<BaseEntity[]> OnSelectionChanged {
      get {
        if (_onSelectionChanged == null)
        {
          _onSelectionChanged = new UnityEvent<BaseEntity[]>();
        }
        return _onSelectionChanged;
      }
    }
    public BaseEntity[] SelectionEntity {
      get
      {
        if (selectionEntity == null)
        {
          selectionEntity = new BaseEntity[0];
        }
        return selectionEntity;
      }
    }

    /// <summary>
    /// Unlike SelectionEntity, returns null rather than an empty array while no selection has been
    /// stored.
    /// </summary>
    public UnityEngine.Object[] SelectionObj
    {
      get
      {
        if (selectionEntity == null)
        {
          return null;
        }
        return selectionEntity.Select(x => x.gameObject).ToArray();
      }
    }

    public UnityEngine.Transform[] SelectionTransform
    {
      get
      {
        if (selectionEntity == null)
        {
          return null;
        }
        return selectionEntity.Select(x => x.gameObject.transform).ToArray<UnityEngine.Transform>();
      }
    }

    /// <summary>
    /// Lazily stores an empty array so the projection below never sees null.
    /// </summary>
    public BaseObject[] SelectionBaseObject
    {
      get
      {
        if (selectionEntity == null)
        {
          selectionEntity = new BaseEntity[0];
        }
        return selectionEntity.Select(x => x.data).ToArray();
      }
    }

    private UnityEngine.Canvas Canvas
    {
      get
      {
        if (canvas == null)
        {
          canvas = Boot.Instance.Canvas;
        }
        return canvas;
      }
    }

    /// <summary>
    /// Built on first use under the canvas; ExitView reads it, so the rectangle may be created
    /// there even if no drag happened.
    /// </summary>
    private RectTransform DragRect
    {
      get
      {
        if (dragRect == null)
        {
          dragRect = CreateDragRect(Canvas);
        }
        return dragRect;
      }
    }
    #region methods
    /// <summary>
    /// Ignored while the view is switched off. When the set differs, each non-null entity in
    /// EntityManager's list is unselected or selected by membership, unselecting first; entities
    /// passed in but absent from that list are stored without an OnSelection call.
    /// </summary>
    void SetSelectionEntities(BaseEntity[] objects)
    {
      if (!selectionSwitch)
      {
        return;
      }
      if (IsSelectionChanged(objects))
      {
        selectionEntity = objects;
        var OnSelectionList = new List<BaseEntity>();
        var UnSelectionList = new List<BaseEntity>();
        EntityManager.Instance.EntityList.ForEach(obj =>
        {
          if (obj != null)
          {
            if (objects != null && objects.Contains(obj))
            {
              OnSelectionList.Add(obj);
            }
            else
            {
              UnSelectionList.Add(obj);
            }
          }
        });
        UnSelectionList.ForEach(entity => entity.UnSelection());
        OnSelectionList.ForEach(entity => entity.OnSelection());
        OnSelectionList.Clear();
        UnSelectionList.Clear();
        //选择物体也显示在编辑界面 需要联动
        var objArray = selectionEntity.Select(g => g.gameObject).ToArray();
        // The first object becomes the editor's active object, and an empty selection passes null
        // with an empty array; m_editor must already be set by Init.
        m_editor.Selection.Select(objArray.FirstOrDefault(), objArray);

        OnSelectionChanged?.Invoke(selectionEntity);
      }
    }
    /// <summary>
    /// Compares order-sensitively, element by element, by reference, so {A,B} against {B,A} counts
    /// as changed. Null and an empty array are treated as equal.
    /// </summary>
    bool IsSelectionChanged(BaseEntity[] value)
    {
      if (selectionEntity == value)
        return false;
      if (selectionEntity == null)
        return value.Length != 0;
      if (value == null)
        return selectionEntity.Length != 0;
      if (selectionEntity.Length != value.Length)
        return true;
      for (int i = 0; i < selectionEntity.Length; ++i)
      {
        if (selectionEntity[i] != value[i])
          return true;
      }
      return false;
    }
    public void OnSelection(GameObject[] objects)
    {
      BaseEntity[] entityArray = EntityManager.Instance.FilterEntities(objects);
      SetSelectionEntities(entityArray);
    }
    public void OnSelection(BaseEntity[] entities)
    {
      SetSelectionEntities(entities);
    }
    /// <summary>
    /// A null entity clears the selection.
    /// </summary>
    public void OnSelection(BaseEntity entity)
    {
      if (entity == null)
      {
        SetSelectionEntities(new BaseEntity[0]);
      }
      else
      {
        SetSelectionEntities(new BaseEntity[] { entity });
      }
    }
    public void OnSelection(string[] objIds)
    {
      BaseEntity[] entities = EntityManager.Instance.Get(objIds);
      SetSelectionEntities(entities);
    }
    public void OnSelection(string objId)
    {
      BaseEntity entity = EntityManager.Instance.Get(objId);
      if (entity == null)
      {
        SetSelectionEntities(new BaseEntity[0]);
      }
      else
      {
        SetSelectionEntities(new BaseEntity[] { entity });
      }
    }
    void AddListenerHandle()
    {
      EntityManager.Instance.DeleteCallBack.AddListener(DeleteEntityCallBack);
    }
    void RemoveListenerHandle()
    {
      EntityManager.Instance.DeleteCallBack.RemoveListener(DeleteEntityCallBack);
    }
    #endregion
    #region interface

    public void Init()
    {
      AddListenerHandle();

      m_editor = Battlehub.RTCommon.IOC.Resolve<Battlehub.RTCommon.IRTE>();
    }

    public void Tick()
    {
      if (!selectionSwitch)
      {
        return;
      }
      MouseMove();
      if (isDragging)
      {
        UpdateDragRect();
      }
    }
    /// <summary>
    /// Casts a ray from the main camera through the screen point against the colliders of
    /// click-selectable entities that have data and are not Text objects, and returns the entity
    /// with the nearest hit; returns null on a miss or without a main camera.
    /// </summary>
    BaseEntity ClickSelection(Vector2 position)
    {
      if (Camera.main == null)
      {
        return null;
      }
      Ray ray = Camera.main.ScreenPointToRay(position);
      var list = EntityManager.Instance.EntityList.Where(entity => entity.ClickToSelect).ToList();
      BaseEntity nearEntity = null;
      float nearDistance = float.MaxValue;
      for (int i = 0; i < list.Count; i++)
      {
        if (list[i].data != null && list[i].data.ObjType != ObjectTypes.Text)
        {
          var raycastHit = new RaycastHit();
          var colliders = list[i].gameObject.GetComponentsInChildren<Collider>();
          if(colliders != null)
          {
            for (int j = 0; j < colliders.Length; j++)
            {
              if (colliders[j] != null && colliders[j].Raycast(ray, out raycastHit, float.MaxValue))
              {
                if (raycastHit.distance < nearDistance)
                {
                  nearDistance = raycastHit.distance;
                  nearEntity = list[i];
                  // Leaves this entity's remaining colliders once one gives a nearer hit; if an
                  // earlier collider was not nearer, later ones are still tried.
                  break;
                }
              }
            }
          }
        }
      }
      return nearEntity;
    }
    /// <summary>
    /// Tests each entity's pivot projected to the screen, not its bounds, so an object whose pivot
    /// lies outside the box is skipped even if it is partly covered. Returns null without a main
    /// camera.
    /// </summary>
    BaseEntity[] DragSelection(Vector2 pos1, Vector2 pos2)
    {
      if (Camera.main == null)
      {
        return null;
      }
      List<BaseEntity> list = EntityManager.Instance.EntityList;
      List<BaseEntity> tempList = new List<BaseEntity>();
      for (int i = 0; i < list.Count; i++)
      {
        if (list[i].gameObject != null)
        {
          Vector2 pos3 = RectTransformUtility.WorldToScreenPoint(Camera.main, list[i].gameObject.transform.position);
          if (isPointInsideRectangle(pos1, pos2, pos3))
          {
            if (list[i].data != null)
            {
              tempList.Add(list[i]);
            }
          }
        }
      }
      return tempList.ToArray();
    }
    /// <summary>
    /// Normalises the two corners so the drag may go in any direction, and edges count as inside.
    /// Example: corners (100,50) and (20,80) give x in 20..100 and y in 50..80, so (20,60) is
    /// inside.
    /// </summary>
    bool isPointInsideRectangle(Vector2 pos1, Vector2 pos2, Vector2 x)
    {
      float minX = Mathf.Min(pos1.x, pos2.x);
      float maxX = Mathf.Max(pos1.x, pos2.x);
      float minY = Mathf.Min(pos1.y, pos2.y);
      float maxY = Mathf.Max(pos1.y, pos2.y);

      return (x.x >= minX && x.x <= maxX && x.y >= minY && x.y <= maxY);
    }
    public void Release()
    {
      selectionSwitch = false;
      RemoveListenerHandle();
    }
    /// <summary>
    /// Drops a deleted entity from the selection and reselects the rest, so listeners see the
    /// smaller set; does nothing when the entity was not selected.
    /// </summary>
    void DeleteEntityCallBack(BaseEntity entity)
    {
      if (selectionEntity == null)
      {
        return;
      }
      List<BaseEntity> list = selectionEntity.ToList();
      if (list.Contains(entity))
      {
        list.Remove(entity);
        OnSelection(list.ToArray());
      }
    }
    /// <summary>
    /// A press becomes a drag only after the pointer moves more than dragThreshold from the start
    /// and then dragMiniTime more seconds pass. Example: press at t=5.00, pointer past the
    /// threshold at t=5.02 so dragStartTime is 5.02, and isDragging turns true on the first frame
    /// after t=5.12. Once set, the timer keeps running even if the pointer returns inside the
    /// threshold.
    /// </summary>
    void MouseMove()
    {
      if (isMouseDown && Camera.main != null)
      {
        endMousePos = Input.mousePosition;
        bool success = RectTransformUtility.ScreenPointToLocalPointInRectangle(Canvas.transform as RectTransform, endMousePos, Canvas.worldCamera, out endLocalPos);
        if ((endLocalPos - startLocalPos).magnitude > dragThreshold)
        {
          if (dragStartTime == 0)
          {
            dragStartTime = Time.time;
          }
        }
        if (dragStartTime != 0 && Time.time - dragStartTime > dragMiniTime)
        {
          isDragging = true;
        }
      }
    }
    /// <summary>
    /// In request mode the hit id is sent out and the callback is handed on with it, while on a
    /// miss the callback gets an empty string directly. Outside request mode the callback is not
    /// used and a miss clears the selection.
    /// </summary>
    void ClickSelectionFunction(Vector2 pos, Action<string> callback = null)
    {
      if (requestMode)
      {
        var nearEntity = ClickSelection(pos);
        string id = string.Empty;
        if (nearEntity != null)
        {
          id = nearEntity.data.ObjId;
          ShareMemoryMsgManager.Instance.SelectionObjectMsg.SelectionObjectUnity(id, callback);
        }
        else
        {
          if (callback != null)
            callback.Invoke("");
        }
      }
      else
      {
        var nearEntity = ClickSelection(pos);
        OnSelection(nearEntity);
      }
    }
    /// <summary>
    /// In request mode the ids inside the box are sent out, and the local selection is not changed
    /// here.
    /// </summary>
    void DragSelectionFunction(Vector2 startPos, Vector2 endPos)
    {
      if (requestMode)
      {
        var ids = DragSelection(startPos, endPos).Select(e => e.data.ObjId).ToArray();
        ShareMemoryMsgManager.Instance.SelectionObjectMsg.SelectionObjectsUnity(ids);
      }
      else
      {
        OnSelection(DragSelection(startPos, endPos));
      }
    }
    /// <summary>
    /// Centres the rectangle between the press point and the current pointer in canvas local space
    /// and sizes it by their absolute difference. Example: start (10,20) and pointer (50,-10) give
    /// position (30,5) and size (40,30).
    /// </summary>
    void UpdateDragRect()
    {
      if (multipleChoice)
      {
        UnityEngine.Vector2 screenPos;
        bool success = RectTransformUtility.ScreenPointToLocalPointInRectangle(Canvas.transform as RectTransform, Input.mousePosition, Canvas.worldCamera, out screenPos);
        if (success)
        {
          DragRect.anchoredPosition = (startLocalPos + screenPos) / 2;
          var size = new Vector2(Mathf.Abs(screenPos.x - startLocalPos.x), Mathf.Abs(screenPos.y - startLocalPos.y));
          DragRect.sizeDelta = size;
          DragRect.gameObject.SetActive(true);
        }
      }
    }
    RectTransform CreateDragRect(Canvas canvas)
    {
      GameObject rectObject = new GameObject("DragRect");
      rectObject.transform.SetParent(canvas.transform, false);
      RectTransform rectTransform = rectObject.AddComponent<RectTransform>();
      rectTransform.sizeDelta = new Vector2(0, 0);
      rectTransform.anchoredPosition = new Vector2(0, 0);
      Image image = rectObject.AddComponent<UnityEngine.UI.Image>();
      image.color = new Color(Color.white.r, Color.white.g, Color.white.a, 0.019607844f);
      // Keeps the overlay from blocking UI raycasts beneath it.
      image.raycastTarget = false;
      return rectTransform;
    }
    /// <summary>
    /// Losing focus ends any press as a mouse-up so that a drag is not left open; that handler does
    /// not read its position argument.
    /// </summary>
    public void OnApplicationFocus(bool focus)
    {
      if (!focus)
      {
        OnMouseButtonLeftUp(Vector3.zero);
      }
    }
    /// <summary>
    /// Opens selection; when arriving from the content view with an entity, that entity is
    /// selected, or in request mode its id is sent instead.
    /// </summary>
    public void EnterView(ViewType prevContextType, object data = null)
    {
      selectionSwitch = true;
      if (prevContextType == ViewType.ContentView && data is BaseEntity)
      {
        if (Boot.Instance.requestMode)
        {
          ShareMemoryMsgManager.Instance.SelectionObjectMsg.SelectionObjectUnity((data as BaseEntity).data.ObjId, null);
          return;
        }
        OnSelection(data as BaseEntity);
      }
    }
    /// <summary>
    /// Clears the selection before turning the switch off, because SetSelectionEntities ignores
    /// calls once it is off; moving to SelectView keeps the current set. Then hides the box and
    /// resets the press state.
    /// </summary>
    public void ExitView(ViewType nextContextType)
    {
      if (nextContextType != ViewType.SelectView)
      {
        SetSelectionEntities(new BaseEntity[0]);
      }
      selectionSwitch = false;
      DragRect.gameObject.SetActive(false);
      isDragging = false;
      isMouseDown = false;
    }
    public void KeyDown(KeyCode keyCode)
    {
    }
    public void KeyUp(KeyCode keyCode)
    {

    }
    /// <summary>
    /// The drag-box drawing uses startLocalPos in canvas space, while selection uses startMousePos
    /// in screen space.
    /// </summary>
    public void OnMouseButtonLeftDown(UnityEngine.Vector3 pos)
    {
      startMousePos = pos;
      bool success = RectTransformUtility.ScreenPointToLocalPointInRectangle(Canvas.transform as RectTransform, startMousePos, Canvas.worldCamera, out startLocalPos);
      isMouseDown = true;
      dragStartTime = 0;
    }
    /// <summary>
    /// Does nothing without a prior press. A click selects at the press position, not the release
    /// one, and a drag uses the last pointer position read in MouseMove.
    /// </summary>
    public void OnMouseButtonLeftUp(UnityEngine.Vector3 pos)
    {
      if (isMouseDown)
      {
        if (!isDragging)
        {
          if (singleChoice)
          {
            ClickSelectionFunction(startMousePos);
          }
        }
        else
        {
          if (multipleChoice)
          {
            DragSelectionFunction(startMousePos, endMousePos);
          }
          DragRect.gameObject.SetActive(false);
          isDragging = false;
        }
        isMouseDown = false;
      }
    }
    public void OnMouseButtonRightDown(UnityEngine.Vector3 pos)
    {

    }
    /// <summary>
    /// The callback only runs in request mode; the right-click message then carries the hit id or
    /// an empty list, together with the release position.
    /// </summary>
    public void OnMouseButtonRightUp(UnityEngine.Vector3 pos)
    {
      ClickSelectionFunction(pos, id =>
      {
        if (id != string.Empty)
        {
          string[] objIds = new[] { id };
          ShareMemoryMsgManager.Instance.SelectionObjectMsg.RightClickObjectUnity(objIds, new IIAVector2(pos.x, pos.y));
        }
        else
        {
          string[] objIds = new string[0];
          ShareMemoryMsgManager.Instance.SelectionObjectMsg.RightClickObjectUnity(objIds, new IIAVector2(pos.x, pos.y));
        }
      });
    }
    /// <summary>
    /// While a tool holds the mouse, calls for other tools are ignored. The rect tool turned on
    /// allows clicks only, any other tool turned on disables selection, and any tool turned off
    /// restores clicks, with drag following multipleChoiceSwitch.
    /// </summary>
    public void OnMouseHandle(EntityHandleTool tool,bool isOn)
    {
      if (m_mouseHandle && m_tool != tool)
      {
        return;
      }
      m_tool = tool;
      m_mouseHandle = isOn;

      if (m_tool == EntityHandleTool.GeneraRect && isOn)
      {
        singleChoice = true;
        multipleChoice = false;
        return;
      }

      if (isOn == true)
      {
        singleChoice = false;
        multipleChoice = false;
        return;
      }

      singleChoice = true;
      multipleChoice = multipleChoiceSwitch;
    }

    public void OnMouseMoving(UnityEngine.Vector3 pos)
    {

    }
    #endregion
  }
}
