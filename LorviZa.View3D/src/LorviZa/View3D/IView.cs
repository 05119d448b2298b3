/*
 * Contract for one screen of the 3D view: lifecycle calls Init, Tick and Release, transitions that
 * receive the previous or next ViewType plus optional data, and keyboard, mouse, handle-tool and
 * focus events.
 */
using UnityEngine;

namespace LorviZa.View3D
{
    /// <summary>
    /// Sceneの管理インターフェイス。
    /// </summary>
    public interface IView
    {
        void Init();
        void Release();
        void Tick();
        void EnterView(ViewType prevViewType, object data = null);
        void ExitView(ViewType nextViewType);

        void KeyDown(KeyCode keyCode);
        void KeyUp(KeyCode keyCode);

        void OnMouseButtonLeftDown(Vector3 pos);
        void OnMouseButtonLeftUp(Vector3 pos);

        void OnMouseButtonRightDown(Vector3 pos);
        void OnMouseButtonRightUp(Vector3 pos);
        void OnMouseHandle(EntityHandleTool tool, bool isOn);
        void OnMouseMoving(Vector3 pos);
        void OnApplicationFocus(bool focus);
    }

    /// <summary>
    /// None is zero; the other values are what EnterView and ExitView receive.
    /// </summary>
    public enum ViewType
    {
        None = 0,
        SelectView, // 初期画面/自動レイアウト画面
        ContentView, // コンテンツ貼り付け
        AutoAdjustView, // 自動調整画面
        TapelineView, // メジャー関連
    }


}
