// Stand-in for the Unity engine's smaller modules the LorviZa.View3D scripts call: Rendering, URP,
// Events, UI, EventSystems, SceneManagement, input, screen, application, resources, animation,
// audio, RectTransformUtility, and Unity.VisualScripting's GetOrAddComponent. Only the called
// members; state is plain fields a host can read or set. Animation plays its clips' transform
// curves and events; SceneManager builds the scenes a host registers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        LeftWindows = 311, RightWindows = 312,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    /// <summary>Input state for the current frame; a host sets it before calling the scripts' Update.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> Released = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; set; }
        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Pressed.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Released.Contains(key);
        public static bool GetMouseButton(int button) => Held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => Pressed.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => Released.Contains(KeyCode.Mouse0 + button);
        /// <summary>
        /// An axis with no entry in Axes gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out float v) ? v : 0f;
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed defaults that a host can overwrite. In Unity the Screen values report
        /// the actual window.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
        public static float dpi = 96f;
    }

    public static class Application
    {
        public static string dataPath = AppContext.BaseDirectory;
        public static bool QuitRequested { get; private set; }
        /// <summary>
        /// This only raises a flag for the host and exits nothing, unlike Unity, where Quit closes
        /// the player.
        /// </summary>
        public static void Quit() { QuitRequested = true; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This value is fixed unless a host sets it. Unity reports the graphics API actually in
        /// use.
        /// </summary>
        public static Rendering.GraphicsDeviceType graphicsDeviceType = Rendering.GraphicsDeviceType.Direct3D11;
    }

    /// <summary>Assets a host registers under their resource path; Load returns null for anything else.</summary>
    public static class Resources
    {
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object => Assets.TryGetValue(path, out Object o) ? o as T : null;
        public static Object Load(string path) => Assets.TryGetValue(path, out Object o) ? o : null;
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// The size comes from sizeDelta alone and ignores the anchors. In Unity, when the anchors
        /// are apart, the rect's size also depends on the parent's rect.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    public class AnimationCurve
    {
        private readonly List<Keyframe> m_Keys = new List<Keyframe>();
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { m_Keys.AddRange(keys.OrderBy(k => k.time)); }
        public Keyframe[] keys { get => m_Keys.ToArray(); set { m_Keys.Clear(); m_Keys.AddRange(value.OrderBy(k => k.time)); } }
        public int length => m_Keys.Count;
        /// <summary>The curve's value at the time: cubic Hermite between the keys around it, held beyond the ends.</summary>
        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Count; i++)
            {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (3 * t2 - 2 * t3) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return m_Keys[m_Keys.Count - 1].value;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float t = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
        }
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        internal readonly Dictionary<(string path, Type type, string prop), AnimationCurve> Curves = new Dictionary<(string, Type, string), AnimationCurve>();
        internal readonly List<AnimationEvent> Events = new List<AnimationEvent>();
        public bool legacy { get; set; }
        public float length => Curves.Values.SelectMany(c => c.keys).Select(k => k.time).DefaultIfEmpty(0f).Max();
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) => Curves[(relativePath, type, propertyName)] = curve;
        public void AddEvent(AnimationEvent evt) => Events.Add(evt);

        /// <summary>Sets the transforms the clip animates (localPosition, localRotation) to the curves' values at the time.</summary>
        public void SampleAnimation(GameObject go, float time)
        {
            foreach (var group in Curves.Where(c => c.Key.type == typeof(Transform)).GroupBy(c => c.Key.path))
            {
                Transform t = group.Key == "" ? go.transform : go.transform.Find(group.Key);
                if (t == null) continue;
                Vector3 p = t.localPosition;
                Quaternion r = t.localRotation;
                foreach (var curve in group)
                {
                    float v = curve.Value.Evaluate(time);
                    switch (curve.Key.prop)
                    {
                        case "localPosition.x": p.x = v; break;
                        case "localPosition.y": p.y = v; break;
                        case "localPosition.z": p.z = v; break;
                        case "localRotation.x": r.x = v; break;
                        case "localRotation.y": r.y = v; break;
                        case "localRotation.z": r.z = v; break;
                        case "localRotation.w": r.w = v; break;
                    }
                }
                t.localPosition = p;
                t.localRotation = r;
            }
        }
    }

    /// <summary>
    /// Plays one clip at a time on its GameObject: each frame (Update) moves the clip's time on by
    /// Time.deltaTime, samples its curves and sends the events passed to the GameObject's
    /// components, as the engine does; the clip stops at its end.
    /// </summary>
    public sealed class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();
        private AnimationClip m_Playing;
        private float m_Time;
        public bool isPlaying => m_Playing != null;
        public void AddClip(AnimationClip c, string newName) { m_Clips[newName] = c; }
        public bool Play(string animation)
        {
            if (!m_Clips.TryGetValue(animation, out AnimationClip clip)) return false;
            m_Playing = clip;
            m_Time = 0f;
            return true;
        }
        public void Stop() { m_Playing = null; }
        /// <summary>Applies the current state of the playing clip to the animated objects.</summary>
        public void Sample() { m_Playing?.SampleAnimation(gameObject, m_Time); }

        private void Update()
        {
            AnimationClip clip = m_Playing;
            if (clip == null) return;
            float from = m_Time;
            m_Time += Time.deltaTime;
            Sample();
            foreach (AnimationEvent evt in clip.Events.Where(e => e.time >= from && e.time < m_Time).OrderBy(e => e.time).ToArray())
            {
                if (m_Playing != clip) return;
                SendEvent(evt);
            }
            if (m_Playing == clip && m_Time >= clip.length) Stop();
        }

        /// <summary>Calls the event's function on the components that declare it, with the event, its string or nothing, as the method takes.</summary>
        private void SendEvent(AnimationEvent evt)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            foreach (Component c in gameObject.GetComponents<Component>())
            {
                System.Reflection.MethodInfo m = c.GetType().GetMethod(evt.functionName, flags);
                if (m == null) continue;
                var parameters = m.GetParameters();
                object[] args = parameters.Length == 0 ? null : new object[] { parameters[0].ParameterType == typeof(string) ? evt.stringParameter : (object)evt };
                m.Invoke(c, args);
            }
        }
    }

    public sealed class AudioClip : Object { }
    public sealed class AudioListener : Behaviour { }
    public sealed class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// No sound is produced, and isPlaying stays true until Stop is called, unlike Unity, where
        /// it turns false once the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void PlayOneShot(AudioClip clip) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }
    public enum GraphicsDeviceType { Direct3D11 = 2 }
    public enum CompareFunction { Less = 2, LessEqual = 4, Always = 8 }
    public enum CameraEvent { AfterForwardAlpha = 17, BeforeImageEffects = 18, AfterImageEffects = 19 }
    public enum TextureDimension { Tex2D = 2, Cube = 4 }
    public enum BlendMode { SrcAlpha = 5, OneMinusSrcAlpha = 10 }
    public enum CullMode { Back = 2 }
    public enum AmbientMode { Skybox = 0, Flat = 3 }
    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }
    public enum RenderQueue { Transparent = 3000 }
    public enum IndexFormat { UInt32 = 1 }

    public static class OnDemandRendering
    {
        public static int renderFrameInterval { get; set; } = 1;
    }

    /// <summary>A list of recorded draw commands that a camera runs at its event.</summary>
    public class CommandBuffer : IDisposable
    {
        /// <summary>
        /// Draws are only recorded for a host to read. Release and Dispose just empty this list.
        /// </summary>
        public readonly List<(Mesh mesh, Matrix4x4 matrix, Material material, int submesh, int pass)> Draws = new List<(Mesh, Matrix4x4, Material, int, int)>();
        public string name { get; set; }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material) => Draws.Add((mesh, matrix, material, 0, -1));
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex) => Draws.Add((mesh, matrix, material, submeshIndex, -1));
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex, int shaderPass) => Draws.Add((mesh, matrix, material, submeshIndex, shaderPass));
        public void Clear() => Draws.Clear();
        public void Release() => Draws.Clear();
        public void Dispose() => Draws.Clear();
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public class VolumeParameter<T>
    {
        public T value;
        public bool overrideState;
        public VolumeParameter(T value) { this.value = value; }
        public static implicit operator T(VolumeParameter<T> p) => p.value;
    }
    public class FloatParameter : VolumeParameter<float> { public FloatParameter(float value) : base(value) { } }

    public class VolumeProfile : ScriptableObject
    {
        public readonly List<VolumeComponent> components = new List<VolumeComponent>();
        public bool TryGet<T>(out T component) where T : VolumeComponent { component = components.OfType<T>().FirstOrDefault(); return component != null; }
        /// <summary>
        /// The overrides argument is ignored, and the parameters' overrideState is left as it is.
        /// In Unity, true marks every parameter of the new component as overridden.
        /// </summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent, new() { T c = new T(); components.Add(c); return c; }
    }

    public class Volume : Behaviour
    {
        private VolumeProfile m_Profile;
        public VolumeProfile profile { get => m_Profile ??= new VolumeProfile(); set => m_Profile = value; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
    }

    public class UniversalAdditionalCameraData : Behaviour
    {
        public bool renderShadows { get; set; } = true;
        public bool requiresDepthTexture { get; set; }
        public bool renderPostProcessing { get; set; }
        public LayerMask volumeLayerMask { get; set; } = 1;
    }

    public static class CameraExtensions
    {
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            UniversalAdditionalCameraData d = camera.gameObject.GetComponent<UniversalAdditionalCameraData>();
            return d != null ? d : camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction call) => m_Calls.Remove(call);
        public override void RemoveAllListeners() => m_Calls.Clear();
        public void Invoke() { foreach (UnityAction c in m_Calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Calls.Remove(call);
        public override void RemoveAllListeners() => m_Calls.Clear();
        public void Invoke(T0 a) { foreach (UnityAction<T0> c in m_Calls.ToArray()) c(a); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        private readonly List<UnityAction<T0, T1>> m_Calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => m_Calls.Remove(call);
        public override void RemoveAllListeners() => m_Calls.Clear();
        public void Invoke(T0 a, T1 b) { foreach (UnityAction<T0, T1> c in m_Calls.ToArray()) c(a, b); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }
    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }
    public class Image : Graphic
    {
    }
    public class ContentSizeFitter : Behaviour
    {
        public enum FitMode { PreferredSize = 2 }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { public BaseEventData(EventSystem eventSystem) { } }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance;
    }
    /// <summary>The UI event system: with no UI raycasters in the stand-in, no pointer is over UI.</summary>
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }
        /// <summary>
        /// This always leaves the list empty, so nothing is ever reported under a pointer. Unity
        /// fills the list from the active raycasters.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>
    /// Scenes are not stored here: a host registers, under a scene's name, the code that builds it
    /// (<see cref="Builders"/>, in place of the build settings). LoadScene builds that scene and then
    /// tells the <see cref="sceneLoaded"/> listeners, as the engine does once a scene's objects are awake.
    /// </summary>
    public static class SceneManager
    {
        public static readonly List<string> Loaded = new List<string>();
        public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        /// <summary>
        /// The scene is built and sceneLoaded is raised before LoadScene returns, unlike Unity,
        /// where a scene loaded this way is ready on the next frame. A name with no builder is
        /// still added to Loaded.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Loaded.Add(sceneName);
            if (!Builders.TryGetValue(sceneName, out Action build)) return;
            build();
            sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
        }
    }
}

namespace Unity.VisualScripting
{
    public static class ComponentHolderProtocol
    {
        /// <summary>The rect's bounds in its own space.</summary>
        public static UnityEngine.Bounds CalculateRelativeRectTransformBounds(this UnityEngine.RectTransform transform)
        {
            UnityEngine.Rect r = transform.rect;
            return new UnityEngine.Bounds(new UnityEngine.Vector3(r.center.x, r.center.y, 0f), new UnityEngine.Vector3(r.width, r.height, 0f));
        }
        public static T GetOrAddComponent<T>(this UnityEngine.GameObject gameObject) where T : UnityEngine.Component
        {
            T c = gameObject.GetComponent<T>();
            return c != null ? c : gameObject.AddComponent<T>();
        }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        /// <summary>
        /// This always returns true and projects the point at depth 1 in front of the camera,
        /// unlike Unity, which intersects the rect's own plane and returns false when the ray
        /// misses it.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f));
            localPoint = rect != null ? (Vector2)rect.InverseTransformPoint(p) : screenPoint;
            return true;
        }
    }
}
