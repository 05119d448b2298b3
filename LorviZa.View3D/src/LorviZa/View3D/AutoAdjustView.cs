/*
 * Implements the view interface with empty lifecycle, keyboard and mouse handlers. The one method
 * with a body, OnMouseHandle, records the given handle tool and whether it is on in the two fields
 * below.
 */
using LorviZa.Model;
using UnityEngine;

namespace LorviZa.View3D
{
/// <summary>
/// 在画面的参数自动调整
/// </summary>
public class AutoAdjustView : IView
{
  EntityHandleTool m_tool = EntityHandleTool.None;
  bool m_mouseHandle = false;
  public void Init()
  {

  }

  public void Release()
  {
  }

  public void Tick()
  {

  }

  public void EnterView(ViewType prevContextType, object data = null)
  {

  }

  public void ExitView(ViewType prevContextType)
  {

  }

  public void KeyDown(KeyCode keyCode)
  {

  }

  public void KeyUp(KeyCode keyCode)
  {

  }

  public void OnMouseButtonLeftDown(Vector3 pos)
  {
  }

  public void OnMouseButtonLeftUp(Vector3 pos)
  {

  }

  public void OnMouseButtonRightDown(Vector3 pos)
  {

  }
  public void OnMouseButtonRightUp(Vector3 pos)
  {

  }

  public void OnApplicationFocus(bool focus)
  {
  }

  /// <summary>
  /// Overwrites both fields on every call, so only the most recent tool and state are kept.
  /// </summary>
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
