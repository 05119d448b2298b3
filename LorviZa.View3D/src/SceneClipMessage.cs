/*
 * Receives the clip's animation events by method name and forwards them to subscribed delegates: a
 * scene change passes the event's string parameter, and finishing always passes 0.
 */
using UnityEngine;

public class SceneClipMessage : MonoBehaviour
{
    /// <summary>
    /// 动画播放完毕事件
    /// </summary>
    public System.Action<int> AnimationFinishEvent;

    /// <summary>
    /// 场景切换事件
    /// </summary>
    public System.Action<string> SceneChangeEvent;


    private void OnAnimationFinished(AnimationEvent obj)
    {
        if (AnimationFinishEvent != null)
        {
            AnimationFinishEvent(0);
        }
    }

    /// <summary>
    /// 切换下个场景
    /// </summary>
    void OnSceneChanged(AnimationEvent obj)
    {
        if (SceneChangeEvent != null)
        {
            SceneChangeEvent(obj.stringParameter);
        }
    }
}
