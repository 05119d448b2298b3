// Stand-in for the project's customised Battlehub runtime editor, namespace Battlehub.RTCommon:
// the editor service (IRTE / RTEBase), windows, tools, input, the IOC registry, RTE cameras with
// their command buffers, and RuntimeHandlesComponent with the project's own mesh builders
// (view frustum grid, stage grid and walls, square and cylinder lines), which compute real meshes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Battlehub.RTCommon
{
    public enum RuntimeTool { None = 0, Move = 1, Rotate = 2, Scale = 3, View = 4 }
    public enum RuntimeWindowType { Scene = 2 }
    public enum InputAxis { X = 0, Y = 1 }

    /// <summary>Service registry: a host registers the editor and other services here.</summary>
    public static class IOC
    {
        private static readonly Dictionary<Type, object> s_Registered = new Dictionary<Type, object>();
        public static void Register<T>(T instance) => s_Registered[typeof(T)] = instance;
        public static void Unregister<T>(T instance) => s_Registered.Remove(typeof(T));
        public static T Resolve<T>() => s_Registered.TryGetValue(typeof(T), out object o) ? (T)o : default(T);
    }

    public interface IInput
    {
        bool GetKey(KeyCode key);
        bool GetKeyDown(KeyCode key);
        bool GetKeyUp(KeyCode key);
        float GetAxis(InputAxis axis);
        bool GetPointerDown(int button);
        bool GetPointerUp(int button);
        Vector3 GetPointerXY(int pointer);
    }

    /// <summary>Reads the engine's input state.</summary>
    public class InputLow : IInput
    {
        public bool GetKey(KeyCode key) => Input.GetKey(key);
        public bool GetKeyDown(KeyCode key) => Input.GetKeyDown(key);
        public bool GetKeyUp(KeyCode key) => Input.GetKeyUp(key);
        public float GetAxis(InputAxis axis) => Input.GetAxis(axis == InputAxis.X ? "Mouse X" : axis == InputAxis.Y ? "Mouse Y" : axis.ToString());
        public bool GetPointerDown(int button) => Input.GetMouseButtonDown(button);
        public bool GetPointerUp(int button) => Input.GetMouseButtonUp(button);
        public Vector3 GetPointerXY(int pointer) => Input.mousePosition;
    }

    public class RuntimeTools
    {
        public RuntimeTool Current { get; set; } = RuntimeTool.Move;
        public BaseHandleBase ActiveTool { get; set; }
        public bool IsViewing { get; set; }
        public bool IsSnapping { get; set; }
    }

    public class CameraLayerSettings
    {
        public int RuntimeGraphicsLayer { get; set; } = 10;
    }

    public interface IRuntimeSelection
    {
        UnityEngine.Object[] objects { get; }
        void Select(UnityEngine.Object activeObject, UnityEngine.Object[] selection);
    }

    public class RuntimeSelection : IRuntimeSelection
    {
        public UnityEngine.Object[] objects { get; private set; } = new UnityEngine.Object[0];
        /// <summary>Selects the objects, with <paramref name="activeObject"/> first.</summary>
        public void Select(UnityEngine.Object activeObject, UnityEngine.Object[] selection)
        {
            var list = new List<UnityEngine.Object>();
            if (activeObject != null) list.Add(activeObject);
            if (selection != null) foreach (var o in selection) if (o != null && !list.Contains(o)) list.Add(o);
            objects = list.ToArray();
        }
    }

    /// <summary>Where the pointer is in a window; turns it into a ray through the window camera.</summary>
    public class Pointer
    {
        private readonly RuntimeWindow m_Window;
        public Pointer(RuntimeWindow window) { m_Window = window; }
        public Vector2 ScreenPoint => Input.mousePosition;
        public Ray Ray => m_Window.Camera.ScreenPointToRay(ScreenPoint);
        public static implicit operator Ray(Pointer pointer) => pointer.Ray;
    }

    public class RuntimeWindow : MonoBehaviour
    {
        public Camera Camera;
        public int Index;
        /// <summary>
        /// Starts true and nothing in this stub changes it, so the pointer counts as over the
        /// window at all times unless a caller sets the field. In the runtime editor this value
        /// follows the pointer entering and leaving the window.
        /// </summary>
        public bool IsPointerOver = true;
        private Pointer m_Pointer;
        public Pointer Pointer => m_Pointer ??= new Pointer(this);
        /// <summary>
        /// Fixed at true, so every window counts as active here, while in the runtime editor only
        /// the window that the editor holds as active does.
        /// </summary>
        public bool IsActive => true;
    }

    public interface IRTE
    {
        IInput Input { get; }
        RuntimeTools Tools { get; }
        CameraLayerSettings CameraLayerSettings { get; }
        IRuntimeSelection Selection { get; }
        bool IsBusy { get; set; }
        RuntimeWindow GetWindow(RuntimeWindowType window);
    }

    /// <summary>
    /// The editor service, with the project's four scene panes (main, top, front, left): each has a
    /// camera, a window and a mask object.
    /// </summary>
    public class RTEBase : MonoBehaviour, IRTE
    {
        public IInput Input { get; set; } = new InputLow();
        public RuntimeTools Tools { get; } = new RuntimeTools();
        public CameraLayerSettings CameraLayerSettings { get; } = new CameraLayerSettings();
        public IRuntimeSelection Selection { get; set; } = new RuntimeSelection();
        public bool IsBusy { get; set; }
        public Camera MainCamera, TopCamera, FwdCamera, LeftCamera;
        public RuntimeWindow MainWindow, TopWindow, FwdWindow, LeftWindow;
        public UnityEngine.UI.Image MainMask, TopMask, FwdMask, LeftMask;
        /// <summary>
        /// Only the Scene type gives a window, and it is always MainWindow; every other type gives
        /// null. The runtime editor instead looks the window up among its registered windows.
        /// </summary>
        public RuntimeWindow GetWindow(RuntimeWindowType window) => window == RuntimeWindowType.Scene ? MainWindow : null;
    }

    public interface IRenderersCache
    {
        void Add(Renderer renderer);
        void Add(Renderer[] renderers);
        void Add(Renderer[] renderers, bool isOverlay, bool isOutline);
        void Remove(Renderer renderer);
        void Remove(Renderer[] renderers);
        void Refresh();
        void Clear();
        bool IsEmpty { get; }
        IList<Renderer> Renderers { get; }
    }

    public class RenderersCache : IRenderersCache
    {
        private readonly List<Renderer> m_Renderers = new List<Renderer>();
        public IList<Renderer> Renderers => m_Renderers;
        public bool IsEmpty => m_Renderers.Count == 0;
        public void Add(Renderer renderer) { if (!m_Renderers.Contains(renderer)) m_Renderers.Add(renderer); }
        public void Add(Renderer[] renderers) { foreach (Renderer r in renderers) Add(r); }
        /// <summary>
        /// The overlay and outline flags are dropped, so these renderers join the same single list
        /// as any other.
        /// </summary>
        public void Add(Renderer[] renderers, bool isOverlay, bool isOutline) => Add(renderers);
        public void Remove(Renderer renderer) => m_Renderers.Remove(renderer);
        public void Remove(Renderer[] renderers) { foreach (Renderer r in renderers) Remove(r); }
        public void Clear() => m_Renderers.Clear();
        /// <summary>
        /// Empty here, so nothing is rebuilt when the cache is refreshed.
        /// </summary>
        public void Refresh() { }
    }

    public interface IRTECamera
    {
        Camera Camera { get; }
        CameraEvent Event { get; set; }
        CommandBuffer CommandBuffer { get; }
        CommandBuffer CommandBufferOverride { get; set; }
        event Action<IRTECamera> CommandBufferRefresh;
        void RefreshCommandBuffer();
        IRenderersCache RenderersCache { get; }
    }

    /// <summary>Holds a command buffer on its camera and lets listeners record into it on refresh.</summary>
    public class RTECamera : MonoBehaviour, IRTECamera
    {
        private CommandBuffer m_CommandBuffer;
        private CameraEvent m_Event = CameraEvent.BeforeImageEffects;
        public event Action<IRTECamera> CommandBufferRefresh;
        public Camera Camera => GetComponent<Camera>();
        public CameraEvent Event
        {
            get => m_Event;
            set
            {
                if (m_CommandBuffer != null && Camera != null) { Camera.RemoveCommandBuffer(m_Event, m_CommandBuffer); Camera.AddCommandBuffer(value, m_CommandBuffer); }
                m_Event = value;
            }
        }
        public CommandBuffer CommandBufferOverride { get; set; }
        public CommandBuffer CommandBuffer
        {
            get
            {
                if (CommandBufferOverride != null) return CommandBufferOverride;
                if (m_CommandBuffer == null)
                {
                    m_CommandBuffer = new CommandBuffer { name = "RTECamera" };
                    Camera?.AddCommandBuffer(m_Event, m_CommandBuffer);
                }
                return m_CommandBuffer;
            }
        }
        public IRenderersCache RenderersCache { get; } = new RenderersCache();
        public void RefreshCommandBuffer()
        {
            CommandBuffer.Clear();
            CommandBufferRefresh?.Invoke(this);
        }
        public void CreateRenderersCache() { }
        private void OnDestroy() { if (m_CommandBuffer != null && Camera != null) Camera.RemoveCommandBuffer(m_Event, m_CommandBuffer); }
    }

    public interface IRTEGraphics
    {
        IRTECamera CreateCamera(Camera camera, CameraEvent cameraEvent = CameraEvent.AfterImageEffects, bool createRenderersCache = true, bool createMeshesCache = false);
        IRenderersCache CreateSharedRenderersCache(CameraEvent cameraEvent = CameraEvent.AfterImageEffects);
        void DestroySharedRenderersCache(IRenderersCache cache);
    }

    /// <summary>Base of the editor's handles (Battlehub.RTHandles.BaseHandle derives from it).</summary>
    public abstract class BaseHandleBase : MonoBehaviour { }
}

namespace Battlehub.RTCommon
{
    /// <summary>Per-object locks that keep the handles from moving, rotating or scaling along an axis.</summary>
    public class LockAxes : MonoBehaviour
    {
        public bool RotationX, RotationY, RotationZ;
    }
}
