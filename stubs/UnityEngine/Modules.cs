// Stand-in for the Unity engine's smaller modules the 003/002 scripts call: Rendering, URP,
// Events, UI, EventSystems, SceneManagement, input, screen, application, resources, animation,
// audio and text mesh. Only the called members; state is plain fields a host can read or set.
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
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Pressed.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Released.Contains(key);
        public static bool GetMouseButton(int button) => Held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => Pressed.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => Released.Contains(KeyCode.Mouse0 + button);
        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool anyKey => Held.Count > 0;
        public static bool anyKeyDown => Pressed.Count > 0;
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static float dpi = 96f;
    }

    public static class Application
    {
        public static string dataPath = AppContext.BaseDirectory;
        public static bool isPlaying = true;
        public static int targetFrameRate = -1;
        public static bool runInBackground;
        public static bool QuitRequested { get; private set; }
        public static void Quit() { QuitRequested = true; }
    }

    public static class SystemInfo
    {
        public static Rendering.GraphicsDeviceType graphicsDeviceType = Rendering.GraphicsDeviceType.Direct3D11;
    }

    /// <summary>Assets a host registers under their resource path; Load returns null for anything else.</summary>
    public static class Resources
    {
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object => Assets.TryGetValue(path, out Object o) ? o as T : null;
        public static Object Load(string path) => Assets.TryGetValue(path, out Object o) ? o : null;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public RenderMode renderMode { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
        public float characterSize { get; set; } = 1f;
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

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
        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe k) { m_Keys.Add(k); m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); return m_Keys.IndexOf(k); }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float t = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
        }
        /// <summary>Cubic Hermite interpolation between the keys around <paramref name="time"/>.</summary>
        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[m_Keys.Count - 1].time) return m_Keys[m_Keys.Count - 1].value;
            int i = 0;
            while (m_Keys[i + 1].time < time) i++;
            Keyframe a = m_Keys[i], b = m_Keys[i + 1];
            float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        internal readonly Dictionary<(string path, Type type, string prop), AnimationCurve> Curves = new Dictionary<(string, Type, string), AnimationCurve>();
        internal readonly List<AnimationEvent> Events = new List<AnimationEvent>();
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
        public float frameRate { get; set; } = 60f;
        public float length => Curves.Values.SelectMany(c => c.keys).Select(k => k.time).DefaultIfEmpty(0f).Max();
        public AnimationEvent[] events { get => Events.ToArray(); set { Events.Clear(); Events.AddRange(value); } }
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) => Curves[(relativePath, type, propertyName)] = curve;
        public void AddEvent(AnimationEvent evt) => Events.Add(evt);
        public void ClearCurves() => Curves.Clear();
        public void EnsureQuaternionContinuity() { }
    }

    public sealed class AnimationState
    {
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
    }

    public sealed class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying { get; private set; }
        public AnimationState this[string name] => m_States.TryGetValue(name, out AnimationState s) ? s : null;
        public void AddClip(AnimationClip c, string newName) { m_States[newName] = new AnimationState { clip = c, name = newName }; }
        public void RemoveClip(string clipName) => m_States.Remove(clipName);
        public void RemoveClip(AnimationClip c) { foreach (var k in m_States.Where(kv => kv.Value.clip == c).Select(kv => kv.Key).ToList()) m_States.Remove(k); }
        public int GetClipCount() => m_States.Count;
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public bool Play() { isPlaying = clip != null; return isPlaying; }
        public bool Play(string animation) { isPlaying = m_States.ContainsKey(animation); return isPlaying; }
        public void Stop() { isPlaying = false; }
        public void Stop(string name) { isPlaying = false; }
        public bool IsPlaying(string name) => isPlaying;
        /// <summary>Applies the current state of the playing clip to the animated objects.</summary>
        public void Sample() { }
    }

    public sealed class AudioClip : Object { }
    public sealed class AudioListener : Behaviour { }
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void PlayOneShot(AudioClip clip) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum GraphicsDeviceType { Direct3D11 = 2, Null = 4, Direct3D12 = 18, OpenGLCore = 17, Vulkan = 21, Metal = 16 }
    public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
    public enum CameraEvent { BeforeDepthTexture, AfterDepthTexture, BeforeDepthNormalsTexture, AfterDepthNormalsTexture, BeforeGBuffer, AfterGBuffer, BeforeLighting, AfterLighting, BeforeFinalPass, AfterFinalPass, BeforeForwardOpaque, AfterForwardOpaque, BeforeImageEffectsOpaque, AfterImageEffectsOpaque, BeforeSkybox, AfterSkybox, BeforeForwardAlpha, AfterForwardAlpha, BeforeImageEffects, AfterImageEffects, AfterEverything }
    public enum TextureDimension { Unknown = -1, None = 0, Any = 1, Tex2D = 2, Tex3D = 3, Cube = 4, Tex2DArray = 5, CubeArray = 6 }
    public enum BlendMode { Zero, One, DstColor, SrcColor, OneMinusDstColor, SrcAlpha, OneMinusSrcColor, DstAlpha, OneMinusDstAlpha, SrcAlphaSaturate, OneMinusSrcAlpha }
    public enum CullMode { Off, Front, Back }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox, Custom }
    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, GeometryLast = 2500, Transparent = 3000, Overlay = 4000 }
    public enum IndexFormat { UInt16, UInt32 }

    public static class OnDemandRendering
    {
        public static int renderFrameInterval { get; set; } = 1;
    }

    /// <summary>A list of recorded draw commands that a camera runs at its event.</summary>
    public class CommandBuffer : IDisposable
    {
        public readonly List<(Mesh mesh, Matrix4x4 matrix, Material material, int submesh, int pass)> Draws = new List<(Mesh, Matrix4x4, Material, int, int)>();
        public string name { get; set; }
        public int sizeInBytes => Draws.Count;
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material) => Draws.Add((mesh, matrix, material, 0, -1));
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex) => Draws.Add((mesh, matrix, material, submeshIndex, -1));
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex, int shaderPass) => Draws.Add((mesh, matrix, material, submeshIndex, shaderPass));
        public void DrawRenderer(Renderer renderer, Material material) { }
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex) { }
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex, int shaderPass) { }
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
        public void Override(T x) { overrideState = true; value = x; }
        public static implicit operator T(VolumeParameter<T> p) => p.value;
    }
    public class FloatParameter : VolumeParameter<float> { public FloatParameter(float value) : base(value) { } }
    public class ClampedFloatParameter : FloatParameter { public ClampedFloatParameter(float value, float min, float max) : base(value) { } }
    public class MinFloatParameter : FloatParameter { public MinFloatParameter(float value, float min) : base(value) { } }
    public class ColorParameter : VolumeParameter<Color> { public ColorParameter(Color value) : base(value) { } }

    public class VolumeProfile : ScriptableObject
    {
        public readonly List<VolumeComponent> components = new List<VolumeComponent>();
        public bool TryGet<T>(out T component) where T : VolumeComponent { component = components.OfType<T>().FirstOrDefault(); return component != null; }
        public T Add<T>(bool overrides = false) where T : VolumeComponent, new() { T c = new T(); components.Add(c); return c; }
    }

    public class Volume : Behaviour
    {
        public bool isGlobal { get; set; } = true;
        public float weight { get; set; } = 1f;
        public float priority { get; set; }
        private VolumeProfile m_Profile;
        public VolumeProfile sharedProfile { get => m_Profile; set => m_Profile = value; }
        public VolumeProfile profile { get => m_Profile ??= new VolumeProfile(); set => m_Profile = value; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
        public ClampedFloatParameter contrast = new ClampedFloatParameter(0f, -100f, 100f);
        public ClampedFloatParameter saturation = new ClampedFloatParameter(0f, -100f, 100f);
        public ColorParameter colorFilter = new ColorParameter(Color.white);
    }

    public class UniversalAdditionalCameraData : Behaviour
    {
        public bool renderShadows { get; set; } = true;
        public bool requiresDepthTexture { get; set; }
        public bool requiresColorTexture { get; set; }
        public bool renderPostProcessing { get; set; }
        public LayerMask volumeLayerMask { get; set; } = 1;
        public Transform volumeTrigger { get; set; }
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
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }
    public class Image : Graphic
    {
        public float fillAmount { get; set; } = 1f;
    }
    public class Text : Graphic
    {
        public string text { get; set; }
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
    }
    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
        public bool interactable { get; set; } = true;
    }
    public class ContentSizeFitter : Behaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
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
        public bool IsPointerOverGameObject() => false;
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public static class SceneManager
    {
        public static readonly List<string> Loaded = new List<string>();
        public static void LoadScene(string sceneName) => Loaded.Add(sceneName);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Loaded.Add(sceneName);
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
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f));
            localPoint = rect != null ? (Vector2)rect.InverseTransformPoint(p) : screenPoint;
            return true;
        }
    }
}
