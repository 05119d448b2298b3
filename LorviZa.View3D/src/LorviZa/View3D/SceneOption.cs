/*
 * Keeps one saved camera view in step with the runtime editor's scene camera and reports it to the
 * host process through ShareMemoryMsgManager. Assigning SceneObject or SceneItem moves the editor
 * camera. Camera-change callbacks hooked in Init write the live pose back into SceneObject.
 * UpdateToWpf pushes it out once setEnable has turned reporting on for that object.
 * PlayScenesAnimation builds a clip from a list of views and plays it on the editor camera while
 * the editor is marked busy; finishing or stopping writes the final pose back and frees the
 * editor. ExportVideoStart records that tour to a file, and CreateImage renders a small PNG
 * through a hidden child camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Battlehub.RTCommon;
using LorviZa.Model;
using GarvoLio.Data;
using UnityEngine;

namespace LorviZa.View3D
{
    public class SceneOption
    {
        /// <summary>
        /// Created by getInstance on first read of Instance; nothing in this class resets it, so
        /// the state below persists for the life of the process.
        /// </summary>
        private static SceneOption _instance;
        /// <summary>
        /// Hidden thumbnail camera, built lazily by SceneCamera and destroyed in Release.
        /// </summary>
        private Camera sceneCamera;

        /// <summary>
        /// Name under which the tour clip is both added to and played on the camera's Animation
        /// component; the two calls must use the same string.
        /// </summary>
        public static string SIMULATOR_SCENE_ANIMATION_CLIP = "SIMULATOR_SCENE_ANIMATION_CLIP";

        public const string EDITOR_SCENE_ANIMATION_CLIP = "EDITOR_SCENE_ANIMATION_CLIP";

        /// <summary>
        /// _sceneObject is the view being edited and reported; _sceneItem is a view picked to jump
        /// to, whose pose Refresh copies into _sceneObject.
        /// </summary>
        private SceneObject _sceneObject;
        private SceneObject _sceneItem;

        public static SceneOption Instance
        {
            get { return getInstance(); }
        }

        static SceneOption getInstance()
        {
            if (_instance == null)
            {
                _instance = new SceneOption();
            }

            return _instance;
        }

        // 编辑器摄像机
        private Camera EditorCamera
        {
            // Resolved on every read; either lookup can come back null, so the result may be null.
            get { return IOC.Resolve<IRTE>()?.GetWindow(RuntimeWindowType.Scene)?.Camera; }
        }

        // 渲染摄像机
        private Camera SceneCamera
        {
            get
            {
                if (sceneCamera == null)
                {
                    // Built on first use only, then reused until Release.
                    GameObject obj = new GameObject("SceneOptionCamera");
                    sceneCamera = obj.AddComponent<Camera>();
                    // Zero local offset and identity local rotation make the thumbnail camera
                    // share the editor camera's pose without copying it before each shot.
                    obj.transform.parent = EditorCamera.transform;
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localRotation = Quaternion.identity;
                    // Clears the bits of both named layers so their objects stay out of
                    // thumbnails; if they were layers 8 and 9, bits 0x100 and 0x200 are cleared.
                    // NameToLayer returns -1 for an unknown name, and C# masks the shift count, so
                    // 1 << -1 clears bit 31 instead.
                    sceneCamera.cullingMask &= ~((1 << LayerMask.NameToLayer("ContentArea")) | (1 << LayerMask.NameToLayer("contentlayout")));
                    sceneCamera.targetDisplay = 8;
                    // FOV and orthographic size are copied once here; CreateImageAndSave recopies
                    // FOV before each render, but orthographic size is not refreshed.
                    sceneCamera.fieldOfView = EditorCamera.fieldOfView;
                    sceneCamera.orthographicSize = EditorCamera.orthographicSize;
                    // Disabled so it draws only when CreateImageAndSave calls Render, not every
                    // frame.
                    sceneCamera.enabled = false;
                }

                return sceneCamera;
            }
        }

        // 用来保存摄像机数据信息
        public SceneObject SceneObject
        {
            get { return _sceneObject; }
            set
            {
                // Stored before the null check, so assigning null clears the saved view without
                // moving the camera.
                _sceneObject = value;
                if (_sceneObject == null)
                {
                    return;
                }

                Vector3 position = new Vector3(_sceneObject.ConfigInfo.Center.X, _sceneObject.ConfigInfo.Center.Y, _sceneObject.ConfigInfo.Center.Z);
                Vector3 rotition = new Vector3(_sceneObject.ConfigInfo.Rotation.X, _sceneObject.ConfigInfo.Rotation.Y, _sceneObject.ConfigInfo.Rotation.Z);
                ViewManager.Instance.RuntimeSceneComponent?.SetPosition(position);
                ViewManager.Instance.RuntimeSceneComponent?.SetRotition(rotition);
                // The pivot sits one unit ahead along the view direction. For example, rotation
                // (0,90,0) at position (0,0,0) gives direction (1,0,0) and pivot (1,0,0).
                var direction = Quaternion.Euler(rotition) * Vector3.forward;
                ViewManager.Instance.RuntimeSceneComponent.Pivot = position + direction * 1f;

                ViewManager.Instance.RuntimeSceneComponent?.SetCameraPositionAndPivot(position, ViewManager.Instance.RuntimeSceneComponent.Pivot);
                // Only FOV is set on the editor camera directly; the pose goes through
                // RuntimeSceneComponent.
                EditorCamera.fieldOfView = _sceneObject.Fov;
            }
        }

        // 选择场景对象
        public SceneObject SceneItem
        {
            get { return _sceneItem; }
            set
            {
                _sceneItem = value;
                Refresh();
            }
        }

        private bool _enable;
        private Animation editorCameraAnimation;
        private SceneClipMessage editorCameraSceneClipMessage;
        private List<SceneObject> playIngSceneList;
        private bool customPlayAniObj = false;
        
        /// <summary>
        /// Only the id of the current SceneObject changes the reporting flag; other ids are
        /// ignored. Turning it on first overwrites the saved view from the live editor camera, so
        /// the host's first report carries the current pose.
        /// </summary>
        public bool setEnable(string objId, bool isEnable)
        {
            if (_sceneObject != null && _sceneObject.ObjId == objId)
            {
                _enable = isEnable;
                if (_enable)
                {
                    SceneObject.ConfigInfo.Center = new IIAVector3(EditorCamera.transform.position.x, EditorCamera.transform.position.y, EditorCamera.transform.position.z);
                    SceneObject.ConfigInfo.Rotation = EditorCamera.transform.localRotation.iiaEularAngles();
                    SceneObject.Fov = EditorCamera.fieldOfView;
                    customPlayAniObj = false;
                    UpdateToWpf();
                }
            }

            return false;
        }

        /// <summary>
        /// Moves the editor camera to SceneItem's pose and FOV, then copies that pose into
        /// SceneObject, so SceneObject must be set whenever a non-null SceneItem is assigned.
        /// </summary>
        private void Refresh()
        {
            if (SceneItem != null)
            {
                Vector3 position = new Vector3(SceneItem.ConfigInfo.Center.X, SceneItem.ConfigInfo.Center.Y, SceneItem.ConfigInfo.Center.Z);
                Vector3 rotition = new Vector3(SceneItem.ConfigInfo.Rotation.X, SceneItem.ConfigInfo.Rotation.Y, SceneItem.ConfigInfo.Rotation.Z);
                ViewManager.Instance.RuntimeSceneComponent?.SetPosition(position);
                ViewManager.Instance.RuntimeSceneComponent?.SetRotition(rotition);
                ViewManager.Instance.RuntimeSceneComponent?.SetPositionAndRotition(position, rotition);
                EditorCamera.fieldOfView = SceneItem.Fov;
                SceneObject.ConfigInfo.Rotation = SceneItem.ConfigInfo.Rotation;
                SceneObject.ConfigInfo.Center = SceneItem.ConfigInfo.Center;
                SceneObject.Fov = SceneItem.Fov;
            }
        }

        public bool ExportVideoStart(SceneObject[] soArray,string filePath, float interval, float stayDuration, int resolution, int frameRate)
        {
            // Any resolution other than 1080 gives 1280x720; 720 and 2160 both end up at 1280x720.
            var width = 1920;
            var height = 1080;
            if (resolution != 1080)
            {
                width = 1280;
                height = 720;
            }

            // The tour must be built first because the record time below is read from the clip it
            // creates. With an empty soArray no clip is built, and the length comes from whatever
            // clip SceneClipCreater already held.
            PlayScenesAnimation(soArray, interval, stayDuration, false, false);
            IIAVideoCapture.Instance.SetFilePath(filePath);
            // Unity clip length is in seconds, so a 12.5 s tour passes 12500.
            IIAVideoCapture.Instance.SetRecordTime(SceneClipCreater.Instance.animationClip.length * 1000);
            IIAVideoCapture.Instance.SetFrameRate(frameRate);
            IIAVideoCapture.Instance.SetResolution(width, height);
            IIAVideoCapture.Instance.ProgressEvent = ProgressEvent;
            // The tour is already playing even if StartCameraCapture reports failure.
            return IIAVideoCapture.Instance.StartCameraCapture();
        }

        /// <summary>
        /// Stops the tour, then the capture, and only then drops the callback, so late progress
        /// reports no longer reach ProgressEvent.
        /// </summary>
        public bool ExportVideoStop()
        {
            StopSceneAnimation();
            IIAVideoCapture.Instance.StopCameraCapture();
            IIAVideoCapture.Instance.ProgressEvent = null;
            return true;
        }
        
        /// <summary>
        /// A false state stops the tour; progress and state are forwarded to the host in both
        /// cases.
        /// </summary>
        private void ProgressEvent(float progress, bool state)
        {
            if (!state)
            {
                StopSceneAnimation();
            }
            ShareMemoryMsgManager.Instance.UpdateObjectMsg.ExportVideoCallBackUnity(progress, state);
        }

        public bool PlayScenesAnimation(SceneObject[] scenes, float interval,float stayDuration, bool customObj, bool isLastStay)
        {
            customPlayAniObj = customObj;
            // A null or empty list stops any running tour and still reports success.
            if (scenes == null || scenes.Length == 0)
            {
                StopSceneAnimation();
                return true;
            }
           
            playIngSceneList = scenes.ToList();
            // Animation and SceneClipMessage are reused when already on the camera and added only
            // on the first play, so repeated tours don't stack components.
            editorCameraAnimation = EditorCamera.gameObject.GetComponent<Animation>();
            if (editorCameraAnimation == null)
            {
                editorCameraAnimation = EditorCamera.gameObject.AddComponent<Animation>();
            }
            editorCameraSceneClipMessage = EditorCamera.gameObject.GetComponent<SceneClipMessage>();
            if (editorCameraSceneClipMessage == null)
            {
                editorCameraSceneClipMessage = EditorCamera.gameObject.AddComponent<SceneClipMessage>();
            }

            // Rewired on every play because both the stop path and the finish path clear these
            // callbacks.
            editorCameraSceneClipMessage.AnimationFinishEvent = SceneAnimationFinishEvent;
            editorCameraSceneClipMessage.SceneChangeEvent = SceneChangeEvent;

            SceneClipCreater.Instance.animationMain = editorCameraAnimation;
            // Interval and stay arrive in seconds and are passed multiplied by 1000; for example,
            // 2 and 1.5 become 2000 and 1500.
            SceneClipCreater.Instance.CreateAnimationClip(playIngSceneList, interval * 1000, stayDuration * 1000, true, isLastStay, 1000);
            editorCameraAnimation.AddClip(SceneClipCreater.Instance.animationClip,SIMULATOR_SCENE_ANIMATION_CLIP);
            editorCameraAnimation.Play(SIMULATOR_SCENE_ANIMATION_CLIP);

            // Stays busy until StopSceneAnimation or SceneAnimationFinishEvent clears it.
            IOC.Resolve<IRTE>().IsBusy = true;

            return true;
        }


        /// <summary>
        /// Before PlayScenesAnimation has started a tour, the animation and message fields are
        /// null and there is nothing to stop, so this returns at once; an empty list passed to
        /// PlayScenesAnimation reaches here first on the initial call.
        /// </summary>
        public void StopSceneAnimation()
        {
            if (editorCameraAnimation == null)
                return;
            // Sample before Stop applies the clip's current frame to the camera, so the write-back
            // below reads the pose where playback halted.
            editorCameraAnimation.Sample();
            editorCameraAnimation.Stop();
            editorCameraSceneClipMessage.AnimationFinishEvent = null;
            editorCameraSceneClipMessage.SceneChangeEvent = null;
            // The saved object, when one is set, is refreshed from wherever the camera stopped,
            // then pushed to the host; the editor is freed either way.
            if (SceneObject != null)
            {
                SceneObject.ConfigInfo.Center =  new IIAVector3(EditorCamera.transform.position.x, EditorCamera.transform.position.y, EditorCamera.transform.position.z);
                SceneObject.ConfigInfo.Rotation = EditorCamera.transform.localRotation.iiaEularAngles();
                SceneObject.Fov = EditorCamera.fieldOfView;
                Vector3 position = new Vector3(SceneObject.ConfigInfo.Center.X, SceneObject.ConfigInfo.Center.Y, SceneObject.ConfigInfo.Center.Z);
                Vector3 rotition = new Vector3(SceneObject.ConfigInfo.Rotation.X, SceneObject.ConfigInfo.Rotation.Y, SceneObject.ConfigInfo.Rotation.Z);
                //最后一个只设置位置，设置旋转后会出现断层效果
                ViewManager.Instance.RuntimeSceneComponent?.SetCameraPositionAndPivot(Camera.main.transform.position, position);
            }
            IOC.Resolve<IRTE>().IsBusy = false;
            customPlayAniObj = false;
            UpdateToWpf();
        }

        private IEnumerator WaitStopSceneAnimation()
        {
            // WaitForSeconds(0) still suspends the coroutine until a later frame before the pose
            // is read back. This path restores the camera with SetPosition and SetRotition rather
            // than the pivot form.
            yield return new WaitForSeconds(0);
            if (SceneObject != null)
            {
                SceneObject.ConfigInfo.Center =  new IIAVector3(EditorCamera.transform.position.x, EditorCamera.transform.position.y, EditorCamera.transform.position.z);
                SceneObject.ConfigInfo.Rotation = EditorCamera.transform.localRotation.iiaEularAngles();
                SceneObject.Fov = EditorCamera.fieldOfView;
                Vector3 position = new Vector3(SceneObject.ConfigInfo.Center.X, SceneObject.ConfigInfo.Center.Y, SceneObject.ConfigInfo.Center.Z);
                Vector3 rotition = new Vector3(SceneObject.ConfigInfo.Rotation.X, SceneObject.ConfigInfo.Rotation.Y, SceneObject.ConfigInfo.Rotation.Z);
                ViewManager.Instance.RuntimeSceneComponent?.SetPosition(position);
                ViewManager.Instance.RuntimeSceneComponent?.SetRotition(rotition);
            }
            IOC.Resolve<IRTE>().IsBusy = false;
            customPlayAniObj = false;
            UpdateToWpf();
        }

        /// <summary>
        /// Scene changes reach the host only for non-custom tours.
        /// </summary>
        private void SceneChangeEvent(string sceneName)
        {
            if(!customPlayAniObj)
                ShareMemoryMsgManager.Instance.UpdateObjectMsg.PlaySceneChangeUnity(sceneName);
        }

        /// <summary>
        /// Runs when SceneClipMessage reports the clip's end; the int argument is not used.
        /// </summary>
        private void SceneAnimationFinishEvent(int i)
        {
            if (editorCameraAnimation.isPlaying)
            {
                editorCameraAnimation.Sample();
                editorCameraAnimation.Stop();
            }
            editorCameraSceneClipMessage.AnimationFinishEvent = null;
            editorCameraSceneClipMessage.SceneChangeEvent = null;
            // Snaps the camera to the last stored view, for example index 2 of three views, so the
            // final pose equals that view's data rather than the sampled clip end.
            if (playIngSceneList != null && playIngSceneList.Count>0)
            {
                EditorCamera.transform.position = new Vector3(playIngSceneList[playIngSceneList.Count - 1].ConfigInfo.Center.X, playIngSceneList[playIngSceneList.Count - 1].ConfigInfo.Center.Y, playIngSceneList[playIngSceneList.Count - 1].ConfigInfo.Center.Z);
                EditorCamera.transform.eulerAngles = new Vector3(playIngSceneList[playIngSceneList.Count - 1].ConfigInfo.Rotation.X, playIngSceneList[playIngSceneList.Count - 1].ConfigInfo.Rotation.Y, playIngSceneList[playIngSceneList.Count - 1].ConfigInfo.Rotation.Z);
                EditorCamera.fieldOfView = playIngSceneList[playIngSceneList.Count - 1].Fov;
            }
            if (SceneObject != null)
            {
                SceneObject.ConfigInfo.Center =  new IIAVector3(EditorCamera.transform.position.x, EditorCamera.transform.position.y, EditorCamera.transform.position.z);
                SceneObject.ConfigInfo.Rotation = EditorCamera.transform.localRotation.iiaEularAngles();
                SceneObject.Fov = EditorCamera.fieldOfView;
                Vector3 position = new Vector3(SceneObject.ConfigInfo.Center.X, SceneObject.ConfigInfo.Center.Y, SceneObject.ConfigInfo.Center.Z);
                Vector3 rotition = new Vector3(SceneObject.ConfigInfo.Rotation.X, SceneObject.ConfigInfo.Rotation.Y, SceneObject.ConfigInfo.Rotation.Z);
                //最后一个只设置位置，设置旋转后会出现断层效果
                ViewManager.Instance.RuntimeSceneComponent?.SetCameraPositionAndPivot(Camera.main.transform.position, position);
                // FOV is applied again after the pivot call so the saved view's FOV is what
                // remains.
                EditorCamera.fieldOfView = SceneObject.Fov;
            }
            IOC.Resolve<IRTE>().IsBusy = false;
            // Unlike StopSceneAnimation, customPlayAniObj is left as the tour set it, so this
            // report carries the tour's custom flag.
            UpdateToWpf();
        }

        /// <summary>
        /// Camera moves are tracked only after this runs. Each call adds another subscription, so
        /// it should be paired once with Release.
        /// </summary>
        public void Init()
        {
            ViewManager.Instance.RuntimeSceneComponent.cameraRotationChangeCallback += RotationChangeCallBack;
            ViewManager.Instance.RuntimeSceneComponent.cameraPositionChangeCallback += PositionChangeCallBack;
        }

        public void Tick()
        {
        }

        /// <summary>
        /// Ignored when no SceneObject is set; otherwise the rotation is stored as Euler angles and
        /// reported as a normal, non-custom update.
        /// </summary>
        private void RotationChangeCallBack(Quaternion rotation)
        {
            IIAVector3 eularAngles = rotation.iiaEularAngles();
            if (SceneObject != null)
            {
                SceneObject.ConfigInfo.Rotation = eularAngles;
                customPlayAniObj = false;
                UpdateToWpf();
            }
        }

        /// <summary>
        /// Same rule as the rotation callback: no SceneObject means nothing is stored or sent.
        /// </summary>
        private void PositionChangeCallBack(Vector3 position)
        {
            if (SceneObject != null)
            {
                SceneObject.ConfigInfo.Center = new IIAVector3(position.x, position.y, position.z);
                customPlayAniObj = false;
                UpdateToWpf();
            }
        }

        public void UpdateToWpf()
        {
            // All three must hold; _enable changes only in setEnable. The single saved view is
            // sent as a one-element array.
            if(_enable && SceneObject != null && EditorCamera != null)
                ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateSceneUnity(new[] { SceneObject }, customPlayAniObj, true);
        }

        /// <summary>
        /// A fixed 256x144 (16:9) shot. name is used as the file name as given, and PNG bytes are
        /// written whatever its extension.
        /// </summary>
        public bool CreateImage(string name, string path)
        {
            if (SceneCamera == null)
            {
                return false;
            }

            return CreateImageAndSave(SceneCamera, 256, 144, path, name);
        }

        private bool CreateImageAndSave(Camera camera, int width, int height, string path, string imageName)
        {
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogError("Invalid save path.");
                return false;
            }

            camera.fieldOfView = EditorCamera.fieldOfView;
            
            // ARGB32 matches the Texture2D below, so ReadPixels copies pixels without conversion;
            // the 16-bit depth buffer serves the camera's depth testing.
            var renderTexture = new RenderTexture(width, height, 16, RenderTextureFormat.ARGB32);
            camera.targetTexture = renderTexture;
            GL.Clear(true, true, Color.clear);
            
            
            camera.Render();
            // ReadPixels reads from RenderTexture.active, so it has to be set after Render and
            // before ReadPixels. Both targets are reset to null afterwards so later rendering
            // doesn't go into this texture.
            RenderTexture.active = renderTexture;
            Texture2D texture2D = new Texture2D(width, height, TextureFormat.ARGB32, false);
            texture2D.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture2D.Apply();
            camera.targetTexture = null;
            RenderTexture.active = null;
            
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogError("Invalid save path.");
                return false;
            }
            
            var bytes = texture2D.EncodeToPNG();
            if (bytes != null)
            {
                var filePath = Path.Combine(path, imageName);
                // An existing file is deleted first; if the delete throws, the method returns
                // false without writing.
                if (File.Exists(filePath))
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Error deleting file: " + ex.Message);
                        return false;
                    }
                }

                try
                {
                    File.WriteAllBytes(filePath, bytes);
                    return true;
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error saving image: " + ex.Message);
                    return false;
                }
            }
            else
            {
                Debug.LogError("Failed to encode image to PNG.");
                return false;
            }
        }

        /// <summary>
        /// Unity's Destroy takes effect at the end of the frame. Removing a handler that was never
        /// added is harmless in C#, so this is safe to call before Init.
        /// </summary>
        public void Release()
        {
            if (sceneCamera != null)
            {
                UnityEngine.Object.Destroy(sceneCamera.gameObject);
            }
            ViewManager.Instance.RuntimeSceneComponent.cameraRotationChangeCallback -= RotationChangeCallBack; 
            ViewManager.Instance.RuntimeSceneComponent.cameraPositionChangeCallback -= PositionChangeCallBack;
        }
    }
}
