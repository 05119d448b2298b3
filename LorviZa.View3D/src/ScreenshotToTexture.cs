/*
 * Captures the screen to a PNG file with editing gizmos hidden. TakeScreenshot starts a coroutine
 * that disables the configured objects, every BaseHandle, the flat-select renderer and the
 * selection display, then waits for the end of the frame. It then reads the screen into a texture,
 * encodes and writes it, restores everything and reports the path, or an empty string on failure.
 * The component exposes itself through a static Instance set in Awake.
 */
using System;
using System.Collections;
using System.IO;
using LorviZa.View3D;
using UnityEngine;
using Battlehub.RTCommon;

public class ScreenshotToTexture : MonoBehaviour
{
    [SerializeField]
    private GameObject[] gameObjects;

    private static ScreenshotToTexture _instance;

    private IRTEGraphics graphics;
    public static ScreenshotToTexture Instance { get { return _instance; } }

    void Awake()
    {
        // Each Awake overwrites the static field, so Instance returns the most recently awakened
        // component.
        _instance = this;
        graphics = IOC.Resolve<IRTEGraphics>();
    }

    /// <summary>
    /// スクリーンショットを取る
    /// </summary>
    /// <returns></returns>
    Texture2D TakeScreenshotAsTexture()
    {
        // スクリーンショット画像を作成する
        var image = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        // With no active render texture, ReadPixels reads from the screen; it has to run after
        // WaitForEndOfFrame so that the finished frame is available.
        RenderTexture.active = null;
        image.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        image.Apply();

        return image;
    }

    /// <summary>
    /// スクリーンショットを取ってPNGで保存する
    /// </summary>
    /// <param name="path">保存先のパス</param>
    /// <param name="callback">保存後に呼ばれる処理（失敗時は空文字列）</param>
    /// <returns></returns>
    IEnumerator TakeScreenshotSafe(string path, Action<string> callback = null)
    {
        // Gizmos are hidden before the wait so that the captured frame is rendered without them.
        EnableGizmo(false);
        // スクリーンショットをフレームの描画が終わってから開始する
        yield return new WaitForEndOfFrame();
        try
        {
            // スクリーンショットを取る
            var image = TakeScreenshotAsTexture();
            var bytes = image.EncodeToPNG();
            // The texture can be destroyed once it is encoded, because only the PNG bytes are
            // written.
            Destroy(image);
            File.WriteAllBytes(path, bytes);
            EnableGizmo(true);
            if(callback != null)
            {
                callback(path);
            }
        }
        catch(Exception)
        {
            // On any exception the gizmos are restored and the callback receives an empty string.
            EnableGizmo(true);
            if(callback!=null)
            {
                callback("");
            }
        }
    }

    /// <summary>
    /// パスにスクリーンショットを保存する
    /// </summary>
    /// <param name="path"></param>
    public void TakeScreenshot(string path,Action<string> callback = null)
    {
        StartCoroutine(TakeScreenshotSafe(path,callback));
    }

    private void EnableGizmo(bool isEnable)
    {
        for (int i = 0; i < gameObjects.Length; i++)
        {
            gameObjects[i].SetActive(isEnable);
        }
        BaseHandle[] allHandles = BaseHandle.AllHandles;
        foreach (var item in allHandles)
        {
            item.SetEnableState(isEnable);
        }
        SelectFlatTool.Instance.gameObject.GetComponentInChildren<Renderer>().enabled = isEnable;
        if (isEnable)
        {
            // Raising the selection event again with the current selection brings the selection
            // visuals back, and raising it with null clears them during capture.
            ViewManager.Instance.SelectionView.OnSelectionChanged?.Invoke(ViewManager.Instance.SelectionView.SelectionEntity);
        }
        else
        {
            ViewManager.Instance.SelectionView.OnSelectionChanged?.Invoke(null);
        }
    }
}
