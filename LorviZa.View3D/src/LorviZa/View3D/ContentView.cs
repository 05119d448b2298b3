/*
 * Lets the user drag out a new content area on a stage surface. A left press that ray-hits a Stage
 * entity records the start point and surface normal. While the button stays held past a small
 * movement and time threshold, Tick drives OnMove each frame. OnMove creates an entity from the
 * object given to EnterView and fits its center, rotation and scale to the rectangle between the
 * start point and the cursor. Releasing commits it through a shared-memory message and switches to
 * SelectView; a right press deletes it and sends a cancel instead.
 */
using System.Collections.Generic;
using UnityEngine;
using LorviZa.Model;
using System;
namespace LorviZa.View3D
{
public class ContentView : IView
{
  public UnityEngine.Events.UnityEvent CreateEntity = new UnityEngine.Events.UnityEvent();
  private bool IsEnable;
  private Vector3 startPoint;
  private Vector3 viewContentStartPoint;
  private bool canCreate;
  private Vector3 CreateEntityDir = Vector3.zero;
  private BaseEntity selectScreen;
  private BaseEntity selectVC;
  private Action OnClickCallBack;
  private Action OnDragCallBack;
  private Action OnDropCallBack;
  private Action OnClickRightDownCallBack;
  private Action OnClickRightUpCallBack;
  private List<BaseEntity> viewContentList;
  private RaycastHit startHit;
  private BaseObject contentsObject;
  EntityHandleTool m_tool = EntityHandleTool.None;
  bool m_mouseHandle = false;
  private bool isMouseDown;
  private float dragStartTime;
  private Vector2 startmousePos;
  private Vector2 endmousePos;
  private float dragThreshold = 0.1f;
  private float dragMiniTime = 0.1f;
  /// <summary>
  /// Setting a different entity calls UnSelection on the old one and OnSelection on the new one.
  /// Assigning null therefore deselects the current entity, and assigning the same value does
  /// nothing.
  /// </summary>
  private BaseEntity selectViewContent
  {
    get
    {
      return selectVC;
    }
    set
    {
      if (value == selectVC)
        return;

      if (selectVC != null)
        selectVC.UnSelection();
      if (value != null)
        value.OnSelection();

      selectVC = value;
    }
  }

  /// <summary>
  /// The input methods reach the private handlers only through these delegates, so left and right
  /// clicks do nothing until Init has run.
  /// </summary>
  public void Init()
  {
    OnClickCallBack += OnClick;
    OnDragCallBack += OnMove;
    OnDropCallBack += OnClickUp;
    OnClickRightDownCallBack += OnClickRightDown;
    OnClickRightUpCallBack += OnClickRightUp;
  }

  /// <summary>
  /// Unsubscribes the handlers added by Init and disables the view, which also stops Tick from
  /// polling for drags.
  /// </summary>
  public void Release()
  {
    OnClickCallBack -= OnClick;
    OnDragCallBack -= OnMove;
    OnDropCallBack -= OnClickUp;
    OnClickRightDownCallBack -= OnClickRightDown;
    OnClickRightUpCallBack -= OnClickRightUp;
    IsEnable = false;
  }

  public void Tick()
  {
    if (!IsEnable)
      return;
    MouseMove();
  }

  /// <summary>
  /// Runs every frame once a drag has started. The first call creates the entity, and every call
  /// refits it to the rectangle from startPoint to the cursor's point on the plane through
  /// startPoint with normal CreateEntityDir.
  /// </summary>
  void OnMove()
  {
    if (!canCreate)
      return;

    if (selectScreen == null)
      return;

    if (selectViewContent == null)
      selectViewContent = CreateViewContent();

    if (selectViewContent == null)
      return;

    Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);

    RaycastHit raycastHit;
    // The mask covers both named layers, because the shift binds tighter than the bitwise or.
    if (UnityEngine.Physics.Raycast(ray, out raycastHit, float.MaxValue, 1 << LayerMask.NameToLayer("IIAScene") | 1 << LayerMask.NameToLayer("IIASceneIgore")))
    {
      GameObject result = raycastHit.collider.gameObject;
      BaseEntity entity = EntityManager.Instance.FilterEntity(result);
      if (entity != null)
      {
        // When the cursor is over a Stage entity, the plane normal becomes the average of the
        // start and current hit normals, so a drag that crosses onto another stage face tilts the
        // rectangle between the two faces.
        if (entity.type == (int)ObjectTypes.Stage)
          CreateEntityDir = (startHit.normal + raycastHit.normal) / 2;
      }
    }

    var endPoint = GetPlanePoint(CreateEntityDir, startPoint, ray);
    var center = (endPoint + startPoint) / 2;

    // Crossing twice projects world up onto the plane. The rectangle's local up is the surface
    // normal, and its local forward is the surface's upward direction.
    var dir = Vector3.Cross(CreateEntityDir, Vector3.up);
    dir = Vector3.Cross(dir.normalized, CreateEntityDir);
    var scaleRot = Quaternion.LookRotation(dir.normalized, CreateEntityDir);

    ((TransformEntity)selectViewContent).RefreshRotation(new IIAVector3(scaleRot.eulerAngles.x, scaleRot.eulerAngles.y, scaleRot.eulerAngles.z), true);
    ((TransformEntity)selectViewContent).RefreshCenter(new IIAVector3(center.x, center.y, center.z), true);

    // Example: a wall with normal (0,0,1) and a drag from (0,0,0) to (2,3,0). The local left is
    // (1,0,0) and the forward is (0,1,0), so x = 2 and y = 3. The scale becomes (2, 0.5, 3) around
    // the center (1, 1.5, 0), with a fixed thickness of 0.5.
    var x = Vector3.Dot(endPoint - startPoint, scaleRot * Vector3.left);
    var y = Vector3.Dot(endPoint - startPoint, scaleRot * Vector3.forward);
    ((TransformEntity)selectViewContent).RefreshScale(new IIAVector3(Mathf.Abs(x), 0.5f, Mathf.Abs(y)), true);
    CreateEntity?.Invoke();
  }

  /// <summary>
  /// Returns null when no contents object was passed in through EnterView, and OnMove then skips
  /// the frame.
  /// </summary>
  private BaseEntity CreateViewContent()
  {
    if (contentsObject == null)
      return null;

    // Each created entity is also kept in viewContentList, which is created the first time it is
    // needed.
    BaseEntity viewContent = EntityManager.Instance.Create(contentsObject);

    if (viewContentList == null)
      viewContentList = new List<BaseEntity>();

    viewContentList.Add(viewContent);

    return viewContent;
  }
  private void DeleteViewContent(BaseEntity entity)
  {
    if (entity != null)
    {
      viewContentList.Remove(entity);
      EntityManager.Instance.Delete(entity);
    }
  }

  void OnClick()
  {
    RayCast();
  }

  /// <summary>
  /// Clears the previous start state first, so a press that misses every stage leaves canCreate
  /// false and the following drag and release do nothing. Unlike OnMove, this raycast uses no layer
  /// mask.
  /// </summary>
  bool RayCast()
  {
    selectScreen = null;
    canCreate = false;

    Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
    RaycastHit raycastHit;
    if (UnityEngine.Physics.Raycast(ray, out raycastHit))
    {
      GameObject result = raycastHit.collider.gameObject;
      BaseEntity entity = EntityManager.Instance.FilterEntity(result);
      if (entity != null)
      {
        if (entity.type == (int)ObjectTypes.Stage)
        {
          startPoint = raycastHit.point;
          CreateEntityDir = raycastHit.normal;
          startHit = raycastHit;
          selectScreen = entity;
          // Clearing the selection here deselects any earlier entity and makes the next OnMove
          // create a new one.
          selectViewContent = null;
          canCreate = true;
          return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// A press and release without a drag leaves selectViewContent null, so nothing is sent and the
  /// view stays as it is.
  /// </summary>
  void OnClickUp()
  {
    selectScreen = null;
    if (canCreate && selectViewContent != null)
    {
      ShareMemoryMsgManager.Instance.ContentAreaMsg.CreateContentAreaUnity(true, selectViewContent.data);
      ViewManager.Instance.EnterView(ViewType.SelectView, selectViewContent);
    }
  }

  /// <summary>
  /// Cancels the creation. The in-progress entity is deleted before switching views, so SelectView
  /// always receives null here.
  /// </summary>
  void OnClickRightDown()
  {
    if (selectViewContent != null)
    {
      EntityManager.Instance.Delete(selectViewContent);
      selectViewContent = null;
    }
    // The cancel message carries the contents object's id, so it is sent only when one was
    // passed in.
    if (contentsObject != null)
      ShareMemoryMsgManager.Instance.ContentAreaMsg.CreateContentAreaUnity(false, contentsObject.ObjId);
    ViewManager.Instance.EnterView(ViewType.SelectView, selectViewContent);
  }

  void OnClickRightUp()
  {

  }
  /// <summary>
  /// Example: the button is pressed at time 5.00 s, and the cursor moves more than 0.1 pixels at
  /// 5.02 s. From then on, dragStartTime is 5.02 and the drag callback fires on every tick after
  /// 5.12 s until the release. A dragStartTime of zero means the drag has not started yet.
  /// </summary>
  private void MouseMove()
  {
    if (IsEnable && isMouseDown)
    {
      endmousePos = Input.mousePosition;
      if ((endmousePos - startmousePos).magnitude > dragThreshold && dragStartTime == 0)
      {
        dragStartTime = Time.time;
      }
      if (dragStartTime != 0 && Time.time - dragStartTime > dragMiniTime)
      {
        OnDragCallBack?.Invoke();
      }
    }
  }
  // 射線の向き(dir1,dir2)＋平面上の点(PlanePoint)から，任意の点(valuePoint)までの射影点を取得
  private Vector3 GetPlanePoint(Vector3 dir1, Vector3 dir2, Vector3 PlanePoint, Vector3 valuePoint)
  {
    // 射線方向と垂直な面の法線
    Vector3 normal = Vector3.Cross(dir1, dir2).normalized;
    // 法線ベクトルとの差
    float distance = Vector3.Dot(PlanePoint - valuePoint, normal);
    // Example: the plane is spanned by the x and z axes, so its normal is (0,1,0). With PlanePoint
    // (0,2,0) and valuePoint (1,5,1), the distance is -3 and the result is (1,2,1).
    return valuePoint + normal * distance;
  }

  /// <summary>
  /// Intersects the ray with the plane through point whose normal is normalDir. Example: origin
  /// (0,5,0), direction (0,-1,0), point (3,0,3) and normal up give val (3,-5,3), a = -1 and b = 5,
  /// so the result is (0,0,0).
  /// </summary>
  private Vector3 GetPlanePoint(Vector3 normalDir, Vector3 point, Ray ray)
  {
    var val = point - ray.origin;
    var a = Vector3.Dot(ray.direction.normalized, normalDir.normalized);

    // A ray parallel to the plane has no intersection, and (0,0,0) is returned in its place.
    if (Mathf.Approximately(a, 0))
    {
      return Vector3.zero;
    }

    var b = Vector3.Dot(val, normalDir.normalized) / a;
    return ray.origin + ray.direction.normalized * b;
  }

  /// <summary>
  /// Same intersection as the overload above, except that the plane normal is the normalized cross
  /// product of the two directions lying in the plane.
  /// </summary>
  private Vector3 GetPlanePoint(Vector3 dir1, Vector3 dir2, Vector3 planePoint, Ray ray)
  {
    Vector3 normal = Vector3.Cross(dir1, dir2).normalized;
    Vector3 val = planePoint - ray.origin;
    var a = Vector3.Dot(ray.direction.normalized, normal);

    if (Mathf.Approximately(a, 0))
    {
      return Vector3.zero;
    }

    var b = Vector3.Dot(val, normal) / a;
    return ray.origin + ray.direction.normalized * b;
  }
  /// <summary>
  /// Only a BaseObject is kept as the template for new entities. Any other data, or none, clears
  /// it, and then no entity can be created.
  /// </summary>
  public void EnterView(ViewType prevContextType, object data = null)
  {
    IsEnable = true;

    if (data != null && data is BaseObject)
    {
      contentsObject = data as BaseObject;
    }
    else
    {
      contentsObject = null;
    }
  }

  /// <summary>
  /// Switching back into this same view keeps the current screen and selection; any other target
  /// clears them, and clearing the selection calls UnSelection on it.
  /// </summary>
  public void ExitView(ViewType nextViewType)
  {
    if (nextViewType != ViewType.ContentView)
    {
      selectScreen = null;
      selectViewContent = null;
    }
    IsEnable = false;
    isMouseDown = false;
    canCreate = false;
  }

  public void KeyDown(KeyCode keyCode)
  {

  }

  public void KeyUp(KeyCode keyCode)
  {

  }

  public void OnMouseButtonLeftDown(Vector3 pos)
  {
    if (IsEnable)
    {
      startmousePos = pos;
      isMouseDown = true;
      // Zero marks that no drag has begun for this press; MouseMove sets the real start time.
      dragStartTime = 0;
      OnClickCallBack?.Invoke();
    }
  }

  public void OnMouseButtonLeftUp(Vector3 pos)
  {
    if (IsEnable && isMouseDown)
    {
      isMouseDown = false;
      OnDropCallBack?.Invoke();
    }
  }

  public void OnMouseButtonRightDown(Vector3 pos)
  {
    OnClickRightDownCallBack?.Invoke();
  }
  public void OnMouseButtonRightUp(Vector3 pos)
  {
    OnClickRightUpCallBack?.Invoke();
  }

  /// <summary>
  /// Losing focus is treated as a left-button release, so a drag in progress is committed instead
  /// of being left with isMouseDown still set.
  /// </summary>
  public void OnApplicationFocus(bool focus)
  {
    if (!focus)
    {
      OnMouseButtonLeftUp(Vector3.zero);
    }
  }

  public void OnMouseHandle(EntityHandleTool tool, bool isOn)
  {
    m_tool = tool;
    m_mouseHandle = isOn;
  }

  public void OnMouseMoving(Vector3 pos)
  {
  }
}
}
