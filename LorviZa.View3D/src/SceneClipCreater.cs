/*
 * Builds a legacy AnimationClip that moves a transform through a list of scenes' configured
 * centres and rotations. CreateAnimationClip walks the scenes in order and calls AppendKeyFrame
 * for each move or hold. AppendKeyFrame advances a shared running time in milliseconds and appends
 * keys to seven per-channel lists, which then become local position and rotation curves. Animation
 * events named after OnSceneChanged and OnAnimationFinished tell a receiver on the animated object
 * about each scene and about the end. The result is left in animationClip.
 */
using GarvoLio.Data;
using LorviZa.Model;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 场景物体定点巡航生成AnimationClip工具
/// </summary>
public class SceneClipCreater : MonoBehaviour
{
    /// <summary>
    /// 场景动画组件
    /// </summary>
    public Animation animationMain;
    /// <summary>
    /// 生成的AnimationClip
    /// </summary>
    public AnimationClip animationClip;
    /// <summary>
    /// 巡航总时长
    /// </summary>
    public float totalTime = 0;

    /// <summary>
    /// On first access with no instance, a hidden GameObject that is not saved with the scene is
    /// created and this component is added to it.
    /// </summary>
    private static SceneClipCreater instance;
    public static SceneClipCreater Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = new GameObject("SceneClipCreater");
                obj.hideFlags = HideFlags.HideAndDontSave;
                instance = obj.AddComponent<SceneClipCreater>();
            }
            return instance;
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 创建动画Clip
    /// </summary>
    /// <param name="scenes"></param>
    /// <param name="interval">切换间隔时间（单位：毫秒）</param>
    public void CreateAnimationClip(List<SceneObject> scenes, float interval, float stayDuration = 0, bool isFirstStay = false, bool isLastStay = false, float factor = 1000)
    {
        // num is -1 only for a null list, and the check below returns before num is used; for a
        // null or empty list nothing is built and animationClip keeps its old value.
        int num = scenes != null ? scenes.Count : -1;
        if (scenes == null || scenes.Count < 1)
        {
            return;
        }

        // Legacy mode is needed because SetCurve only works on legacy clips at runtime, and those
        // clips are played by the Animation component.
        animationClip = new AnimationClip();
        animationClip.legacy = true;

        // The event function names are taken from the local handlers through delegates, so a
        // receiving component must define methods with the same names.
        string functionName = ((System.Action<string>)OnSceneChanged).Method.Name;
        List<Keyframe> keyFramesX = new List<Keyframe>(num);//关键帧集合
        List<Keyframe> keyFramesY = new List<Keyframe>(num);
        List<Keyframe> keyFramesZ = new List<Keyframe>(num);
        List<Keyframe> keyFramesRotX = new List<Keyframe>(num);//关键帧集合
        List<Keyframe> keyFramesRotY = new List<Keyframe>(num);
        List<Keyframe> keyFramesRotZ = new List<Keyframe>(num);
        List<Keyframe> keyFramesRotW = new List<Keyframe>(num);

        float time = 0;

        // A single scene gets one hold at its own pose, lasting stayDuration if positive and
        // interval otherwise, and gets no event except the final one below.
        if (num == 1)
        {
            float i = stayDuration > 0 ? stayDuration : interval;
            SceneObject prevScene = scenes[0];
            SceneObject nextScene = scenes[0];

            AppendKeyFrame(prevScene, nextScene, i, ref time, ref keyFramesX, ref keyFramesY, ref keyFramesZ, ref keyFramesRotX, ref keyFramesRotY, ref keyFramesRotZ, ref keyFramesRotW);
        }
        else
        {
            if (stayDuration >= 0 && isFirstStay)
            {
                AppendKeyFrame(scenes[0], scenes[0], stayDuration, ref time, ref keyFramesX, ref keyFramesY, ref keyFramesZ, ref keyFramesRotX, ref keyFramesRotY, ref keyFramesRotZ, ref keyFramesRotW);
            }

            // Each pair adds a move from scene i to i+1 and then a hold at i+1; after the last
            // scene the hold is added only with isLastStay. For example, 3 scenes with interval
            // 2000 and stay 1000: move 0–2 s, hold 2–3 s, move 3–5 s, ending at time 5000.
            for (int i = 0; i < num - 1; i++)
            {
                int indexNext = i + 1;
                AppendKeyFrame(scenes[i], scenes[indexNext], interval, ref time, ref keyFramesX, ref keyFramesY, ref keyFramesZ, ref keyFramesRotX, ref keyFramesRotY, ref keyFramesRotZ, ref keyFramesRotW);

                if (stayDuration >= 0 && (indexNext < num - 1 || isLastStay))
                {
                    AppendKeyFrame(scenes[indexNext], scenes[indexNext], stayDuration, ref time, ref keyFramesX, ref keyFramesY, ref keyFramesZ, ref keyFramesRotX, ref keyFramesRotY, ref keyFramesRotZ, ref keyFramesRotW);
                }
            }

            for (int i = 0; i < num; i++)
            {
                // Every scene except the last gets a change event at (stayDuration + interval) * i
                // / factor seconds; with stay 1000, interval 2000 and factor 1000 these fall at 0
                // s and 3 s.
                if (!string.IsNullOrEmpty(functionName) && i != num - 1)
                {
                    AnimationEvent evt = new AnimationEvent();
                    evt.functionName = functionName;
                    evt.stringParameter = scenes[i].ObjId.ToString();
                    evt.time = (stayDuration + interval) * i / factor;
                    animationClip.AddEvent(evt);
                }
            }
        }

        // lastTime, in seconds, is taken before the trailing hold, so the final events fire at the
        // tour's end rather than at the clip's end.
        float lastTime = time / 1000;

        //1000 毫秒过渡时间，播放曲线截取至过渡开始点
        AppendKeyFrame(scenes[scenes.Count - 1], scenes[scenes.Count - 1], 1000, ref time, ref keyFramesX, ref keyFramesY, ref keyFramesZ, ref keyFramesRotX, ref keyFramesRotY, ref keyFramesRotZ, ref keyFramesRotW);

        // An empty path targets the animated object's own transform; rotation is keyed as raw
        // quaternion components, each one curved separately.
        animationClip.SetCurve("", typeof(Transform), "localPosition.x", new AnimationCurve(keyFramesX.ToArray()));
        animationClip.SetCurve("", typeof(Transform), "localPosition.y", new AnimationCurve(keyFramesY.ToArray()));
        animationClip.SetCurve("", typeof(Transform), "localPosition.z", new AnimationCurve(keyFramesZ.ToArray()));
        animationClip.SetCurve("", typeof(Transform), "localRotation.x", new AnimationCurve(keyFramesRotX.ToArray()));
        animationClip.SetCurve("", typeof(Transform), "localRotation.y", new AnimationCurve(keyFramesRotY.ToArray()));
        animationClip.SetCurve("", typeof(Transform), "localRotation.z", new AnimationCurve(keyFramesRotZ.ToArray()));
        animationClip.SetCurve("", typeof(Transform), "localRotation.w", new AnimationCurve(keyFramesRotW.ToArray()));

        // The last scene's event sits 5 ms before lastTime, so it runs just ahead of the finish
        // event placed at lastTime.
        AnimationEvent lastEvt = new AnimationEvent();
        lastEvt.functionName = functionName;
        lastEvt.stringParameter = scenes[scenes.Count - 1].ObjId.ToString();
        lastEvt.time = lastTime - 0.005f;
        animationClip.AddEvent(lastEvt);

        #region 动画播放完毕事件
        string finishFunctionName = ((System.Action)OnAnimationFinished).Method.Name;
        if (!string.IsNullOrEmpty(finishFunctionName))
        {
            AnimationEvent evt = new AnimationEvent();
            evt.functionName = finishFunctionName;
            evt.time = lastTime;
            animationClip.AddEvent(evt);
        }
        #endregion

    }

    /// <summary>
    /// These handlers only log; the clip's events reference their names.
    /// </summary>
    void OnAnimationFinished()
    {
        Debug.Log("CreaterOnAnimationFinished");
    }

    void OnSceneChanged(string obj)
    {
        Debug.Log("CreaterOnSceneChanged:" + obj);
    }


    /// <summary>
    /// 计算传入场景当前切换的绘制曲线点
    /// </summary>
    /// <param name="prev"></param>
    /// <param name="next"></param>
    /// <param name="interval"></param>
    private void AppendKeyFrame(SceneObject prev, SceneObject next, float interval, ref float time, ref List<Keyframe> posX, ref List<Keyframe> posY, ref List<Keyframe> posZ, ref List<Keyframe> rotX, ref List<Keyframe> rotY, ref List<Keyframe> rotZ, ref List<Keyframe> rotW)
    {
        //帧距离
        float prevTime = time / 1000;
        // Times arrive in milliseconds and become clip seconds, so time 2000 with interval 1000
        // spans 2 s to 3 s.
        float nextTime = (time + interval) / 1000;
        float middleTime = prevTime;
        //获取当前点
        Vector3 prevPos = new Vector3(prev.ConfigInfo.Center.X, prev.ConfigInfo.Center.Y, prev.ConfigInfo.Center.Z);
        Vector3 nextPos = new Vector3(next.ConfigInfo.Center.X, next.ConfigInfo.Center.Y, next.ConfigInfo.Center.Z);
        //获取目标帧点
        Vector3 prevRot = new Vector3(prev.ConfigInfo.Rotation.X, prev.ConfigInfo.Rotation.Y, prev.ConfigInfo.Rotation.Z);
        Vector3 nextRot = new Vector3(next.ConfigInfo.Rotation.X, next.ConfigInfo.Rotation.Y, next.ConfigInfo.Rotation.Z);

        Vector3 middlePos = prevPos;
        Quaternion middleRot = Quaternion.Euler(prevRot);


        //10个关键点
        for (int i = 1; i <= 10; i++)
        {
            // The segment is cut into 10 equal steps, and each step is stored as a two-key linear
            // curve from the previous step's end. Each call therefore adds 20 keys per channel,
            // with neighbouring steps repeating the key at their shared time.
            float ratio = i / 10f;
            float destTime = Mathf.Lerp(prevTime, nextTime, ratio);
            Vector3 destPos = Vector3.zero;
            Quaternion destRot = Quaternion.identity;

            destPos = Vector3.Lerp(prevPos, nextPos, ratio);

            //四元数直接插值与转换欧拉角插值是有差异的，但是转换欧拉角插值之后更好计算 生成动画的时候用四元数插值更符合期望
            float rx = Mathf.LerpAngle(prevRot.x, nextRot.x, ratio);
            float ry = Mathf.LerpAngle(prevRot.y, nextRot.y, ratio);
            float rz = Mathf.LerpAngle(prevRot.z, nextRot.z, ratio);
            destRot = Quaternion.Euler(new Vector3(rx, ry, rz));

            posX.AddRange(AnimationCurve.Linear(middleTime, middlePos.x, destTime, destPos.x).keys);
            posY.AddRange(AnimationCurve.Linear(middleTime, middlePos.y, destTime, destPos.y).keys);
            posZ.AddRange(AnimationCurve.Linear(middleTime, middlePos.z, destTime, destPos.z).keys);

            rotX.AddRange(AnimationCurve.Linear(middleTime, middleRot.x, destTime, destRot.x).keys);
            rotY.AddRange(AnimationCurve.Linear(middleTime, middleRot.y, destTime, destRot.y).keys);
            rotZ.AddRange(AnimationCurve.Linear(middleTime, middleRot.z, destTime, destRot.z).keys);
            rotW.AddRange(AnimationCurve.Linear(middleTime, middleRot.w, destTime, destRot.w).keys);

            //更新下一帧的起点
            middleTime = destTime;
            middlePos = destPos;
            middleRot = destRot;
        }



        // The running time is passed by ref, so the next call starts where this segment ended.
        time += interval;
    }
}
