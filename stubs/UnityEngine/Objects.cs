// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour). A scene is a plain tree of GameObjects, each holding its components;
// Transform computes local and world placement for real. There is no player loop: a host that plays
// the engine's part calls the scripts' Start/Update itself and steps their coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { HideInHierarchy = 1, HideAndDontSave = 61 }

    public enum PrimitiveType { Sphere = 0, Cube = 3, Plane = 4, Quad = 5 }

    public enum FindObjectsSortMode { None = 0 }

    public class Object
    {
        private static int s_NextId = 1;
        private readonly int m_InstanceId = s_NextId++;
        internal bool m_Destroyed;
        private string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => m_InstanceId;

        public static implicit operator bool(Object o) => !IsNull(o);
        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : (o == null && IsNull(this));
        public override int GetHashCode() => m_InstanceId;
        public override string ToString() => name;

        internal virtual void OnDestroyInternal() { m_Destroyed = true; }

        /// <summary>
        /// Destroys at once, where Unity waits until the end of the current frame, so here the
        /// object reads as null right after this call.
        /// </summary>
        public static void Destroy(Object obj) => DestroyImmediate(obj);
        /// <summary>
        /// The delay t is ignored and the object is destroyed at once, unlike Unity, which destroys
        /// it after t seconds.
        /// </summary>
        public static void Destroy(Object obj, float t) => DestroyImmediate(obj);
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            obj.OnDestroyInternal();
        }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyImmediate(obj);
        /// <summary>
        /// Does nothing, unlike Unity, which keeps the target alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => (T)CloneObject(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)CloneObject(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T c = (T)CloneObject(original, null);
            Transform t = c is GameObject g ? g.transform : (c as Component)?.transform;
            if (t != null) t.SetPositionAndRotation(position, rotation);
            return c;
        }
        public static Object Instantiate(Object original) => CloneObject(original, null);

        private static Object CloneObject(Object original, Transform parent)
        {
            if (original is GameObject go) return go.CloneTree(parent);
            if (original is Component comp) { GameObject g = comp.gameObject.CloneTree(parent); return g.GetComponent(comp.GetType()); }
            // Any other object is copied with MemberwiseClone, so reference fields such as
            // collections are shared between original and copy, where Unity gives the copy its own
            // copy of the serialized data.
            Object copy = (Object)original.MemberwiseCloneObject();
            return copy;
        }
        internal virtual object MemberwiseCloneObject() { Object c = (Object)MemberwiseClone(); return c; }

        public static T FindFirstObjectByType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => FindFirstObjectByType<T>();
        public static Object FindObjectOfType(Type type) =>
            Scene.Roots.ToArray().SelectMany(r => r.transform.Walk()).Where(g => g.activeInHierarchy)
                .SelectMany(g => new Object[] { g }.Concat(g.Components)).FirstOrDefault(o => type.IsInstanceOfType(o));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None);
        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject root in Scene.Roots.ToArray())
                foreach (GameObject g in root.transform.Walk())
                {
                    if (!g.activeInHierarchy) continue;
                    if (g is T tg) found.Add(tg);
                    foreach (Component c in g.Components) if (c is T tc) found.Add(tc);
                }
            return found.ToArray();
        }
    }

    /// <summary>The loaded scene: the roots of the GameObject tree.</summary>
    internal static class Scene
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool m_Active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // A Transform subclass among the components (RectTransform) takes the place of the Transform.
            Type transformType = Array.Find(components, c => typeof(Transform).IsAssignableFrom(c)) ?? typeof(Transform);
            Transform t = (Transform)Activator.CreateInstance(transformType, true);
            t.m_GameObject = this;
            Components.Add(t);
            Scene.Roots.Add(this);
            foreach (Type type in components) if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        public Transform transform => (Transform)Components[0];
        public GameObject gameObject => this;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            // Only this GameObject's own behaviours get OnEnable or OnDisable, with no check of
            // whether a parent is inactive; Unity also notifies behaviours on children whose
            // activeInHierarchy changes and runs Awake on first activation.
            foreach (Component c in Components.ToArray())
                if (c is Behaviour b && b.enabled) b.Invoke(value ? "OnEnable" : "OnDisable");
        }
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            // As in the engine, a UI component brings a RectTransform in place of the Transform.
            if (c is UI.Graphic && !(transform is RectTransform)) Components[0] = transform.ToRectTransform();
            Components.Add(c);
            if (c is Behaviour b)
            {
                // Awake runs even when the GameObject is inactive, while Unity defers Awake until
                // the object first becomes active.
                b.Invoke("Awake");
                if (activeInHierarchy) b.Invoke("OnEnable");
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)Components.FirstOrDefault(c => c is T && !c.m_Destroyed);
        public Component GetComponent(Type type) => Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            transform.Walk().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.Components.OfType<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject root in Scene.Roots.ToArray())
                foreach (GameObject g in root.transform.Walk())
                    if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject g = new GameObject(type.ToString());
            MeshFilter f = g.AddComponent<MeshFilter>();
            f.sharedMesh = Mesh.CreatePrimitiveMesh(type);
            // The renderer gets no material, where Unity assigns the default material.
            g.AddComponent<MeshRenderer>();
            // Every type but Cube gets a MeshCollider, so a Sphere gets one where Unity adds a
            // SphereCollider.
            if (type == PrimitiveType.Cube) g.AddComponent<BoxCollider>();
            else g.AddComponent<MeshCollider>().sharedMesh = f.sharedMesh;
            return g;
        }

        internal GameObject CloneTree(Transform parent)
        {
            // The copy keeps the plain Transform made by this constructor even when the original
            // has a RectTransform, unlike Unity, which copies the RectTransform.
            GameObject copy = new GameObject(name + "(Clone)");
            copy.layer = layer; copy.tag = tag; copy.m_Active = m_Active;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in Components.Skip(1))
            {
                // Components are copied with MemberwiseClone and added without Awake or OnEnable,
                // unlike Unity's Instantiate, which calls both on active behaviours; reference
                // fields, such as a MonoBehaviour's list of running coroutines, stay shared with
                // the original.
                Component cc = (Component)c.MemberwiseCloneObject();
                cc.m_GameObject = copy;
                copy.Components.Add(cc);
            }
            // Children are cloned through this same method, so each of them also gets "(Clone)"
            // appended, where Unity appends it to the root of the copy only.
            foreach (Transform child in transform.Children.ToArray())
                child.gameObject.CloneTree(copy.transform);
            return copy;
        }

        internal override void OnDestroyInternal()
        {
            foreach (Transform child in transform.Children.ToArray()) child.gameObject.OnDestroyInternal();
            foreach (Component c in Components.ToArray()) if (!(c is Transform)) c.OnDestroyInternal();
            transform.SetParent(null);
            Scene.Roots.Remove(this);
            transform.m_Destroyed = true;
            base.OnDestroyInternal();
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name { get => m_GameObject?.name; set { if (m_GameObject != null) m_GameObject.name = value; } }
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public bool CompareTag(string t) => m_GameObject.CompareTag(t);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        internal override void OnDestroyInternal()
        {
            if (this is Behaviour b) { if (b.enabled && m_GameObject.activeInHierarchy) b.Invoke("OnDisable"); b.Invoke("OnDestroy"); }
            m_GameObject?.Components.Remove(this);
            base.OnDestroyInternal();
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (gameObject != null && gameObject.activeInHierarchy) Invoke(value ? "OnEnable" : "OnDisable");
            }
        }

        /// <summary>Calls an engine message (Awake, OnEnable, ...) that the script declares, as the engine does.</summary>
        internal void Invoke(string message)
        {
            for (Type t = GetType(); t != null && t != typeof(Behaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { m.Invoke(this, null); return; }
            }
        }
    }

    public class YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal IEnumerator Routine;
        /// <summary>The routine and the routines it yields, innermost on top.</summary>
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private Coroutine m_WaitingFor;
        private float m_WaitUntil;
        internal bool Done;
        internal Coroutine(IEnumerator routine) { Routine = routine; m_Stack.Push(routine); }

        /// <summary>
        /// Runs the routine up to its next wait, as the engine does each frame: a yielded
        /// IEnumerator runs at once as a nested routine, a yielded Coroutine is waited for until it
        /// ends, WaitForSeconds waits by Time.time, anything else waits one frame. False once it ends.
        /// </summary>
        internal bool Step()
        {
            if ((m_WaitingFor != null && !m_WaitingFor.Done) || Time.time < m_WaitUntil) return true;
            m_WaitingFor = null;
            while (m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                if (!top.MoveNext()) { m_Stack.Pop(); continue; }
                switch (top.Current)
                {
                    case IEnumerator nested: m_Stack.Push(nested); continue;
                    case Coroutine other when other.Done: continue;
                    case Coroutine other: m_WaitingFor = other; return true;
                    case WaitForSeconds wait: m_WaitUntil = Time.time + wait.Seconds; return true;
                    // WaitForEndOfFrame also lands here, so it resumes on the next step, where
                    // Unity resumes it later in the same frame.
                    default: return true;
                }
            }
            Done = true;
            return false;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        public readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Coroutines started on this behaviour; a host steps them with <see cref="StepCoroutines"/>.</summary>
        internal readonly List<Coroutine> Running = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Starts even when the GameObject is inactive, where Unity refuses and logs an error.
            Coroutine c = new Coroutine(routine);
            // As in the engine, the routine runs at once up to its first wait.
            if (c.Step()) Running.Add(c);
            return c;
        }
        public void StopCoroutine(Coroutine routine) { Running.Remove(routine); }
        public void StopCoroutine(IEnumerator routine) { Running.RemoveAll(c => c.Routine == routine); }
        public void StopAllCoroutines() { Running.Clear(); }

        /// <summary>Advances each running coroutine by one frame; as in the engine, one that throws is logged and ends.</summary>
        public void StepCoroutines()
        {
            // Deactivating or destroying the GameObject leaves its coroutines in Running, so they
            // keep stepping, while Unity stops them.
            foreach (Coroutine c in Running.ToArray())
            {
                if (!Running.Contains(c)) continue;
                bool running;
                try { running = c.Step(); }
                catch (Exception e) { Debug.LogError(e); running = false; }
                if (!running) Running.Remove(c);
            }
        }

        /// <summary>
        /// The delay is ignored and the method runs at once, where Unity calls it after time
        /// seconds.
        /// </summary>
        public void Invoke(string methodName, float time) => Invoke(methodName);
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform m_Parent;
        private Vector3 m_LocalPosition = Vector3.zero;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;

        public Transform parent { get => m_Parent; set => SetParent(value); }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => Children.Count;
        public Transform GetChild(int index) => Children[index];
        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            m_Parent.Children.Remove(this);
            m_Parent.Children.Insert(Mathf.Clamp(index, 0, m_Parent.Children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();

        public Transform Find(string n)
        {
            string[] parts = n.Split('/');
            Transform t = this;
            foreach (string part in parts)
            {
                t = t.Children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>A RectTransform in this one's place: the same placement, parent and children.</summary>
        internal RectTransform ToRectTransform()
        {
            Transform rect = new RectTransform();
            rect.m_GameObject = m_GameObject;
            rect.m_LocalPosition = m_LocalPosition; rect.m_LocalRotation = m_LocalRotation; rect.m_LocalScale = m_LocalScale;
            rect.m_Parent = m_Parent;
            if (m_Parent != null) m_Parent.Children[m_Parent.Children.IndexOf(this)] = rect;
            foreach (Transform child in Children) { child.m_Parent = rect; rect.Children.Add(child); }
            return (RectTransform)rect;
        }

        internal IEnumerable<GameObject> Walk()
        {
            yield return gameObject;
            foreach (Transform c in Children.ToArray())
                foreach (GameObject g in c.Walk()) yield return g;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            if (m_Parent != null) m_Parent.Children.Remove(this); else Scene.Roots.Remove(gameObject);
            m_Parent = p;
            if (p != null) p.Children.Add(this); else if (!m_Destroyed) Scene.Roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(ps.x != 0 ? scale.x / ps.x : 0, ps.y != 0 ? scale.y / ps.y : 0, ps.z != 0 ? scale.z / ps.z : 0);
            }
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value.normalized; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent != null ? m_Parent.localToWorldMatrix * m : m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition;
            set => m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value;
        }
        public Quaternion rotation
        {
            get => m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation;
            set => m_LocalRotation = (m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value).normalized;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_LocalScale;
                return m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, s) : s;
            }
        }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }

        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        public void SetLocalPositionAndRotation(Vector3 p, Quaternion r) { m_LocalPosition = p; localRotation = r; }

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v) => localToWorldMatrix.MultiplyVector(v);

        public void Rotate(Vector3 euler) => Rotate(euler, Space.Self);
        public void Rotate(Vector3 euler, Space space)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (space == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
        }

        /// <summary>
        /// Destroying a Transform destroys its whole GameObject, where Unity refuses to destroy a
        /// Transform and logs an error.
        /// </summary>
        internal override void OnDestroyInternal() => gameObject.OnDestroyInternal();
    }

    public enum Space { Self = 1 }
}
