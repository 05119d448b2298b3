// Stand-in for the Unity engine's rendering components and assets (Mesh, MeshFilter, Renderer,
// Material, Shader, Texture2D, RenderTexture, Camera, Light, LineRenderer, colliders, GL, Graphics,
// RenderSettings, Physics): only the members the LorviZa.View3D scripts call. Meshes hold their data and
// compute bounds and normals; cameras compute their projection; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Lines = 3 }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector4[] m_Tangents = new Vector4[0];
        private Vector2[] m_UV = new Vector2[0], m_UV2 = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private readonly List<int[]> m_Indices = new List<int[]> { new int[0] };
        private readonly List<MeshTopology> m_Topology = new List<MeshTopology> { MeshTopology.Triangles };

        public Mesh() { name = ""; }
        public IndexFormat indexFormat { get; set; }
        public Bounds bounds { get; set; }
        public int vertexCount => m_Vertices.Length;
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_UV.Clone(); set => m_UV = (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])value.Clone(); }
        public int[] triangles
        {
            get => m_Indices.Where((_, i) => m_Topology[i] == MeshTopology.Triangles).SelectMany(a => a).ToArray();
            set
            {
                // Replaces the index buffers with one triangle list; the vertex data stays.
                m_Indices.Clear(); m_Indices.Add((int[])value.Clone());
                m_Topology.Clear(); m_Topology.Add(MeshTopology.Triangles);
                RecalculateBounds();
            }
        }
        public int subMeshCount
        {
            get => m_Indices.Count;
            set
            {
                while (m_Indices.Count < value) { m_Indices.Add(new int[0]); m_Topology.Add(MeshTopology.Triangles); }
                while (m_Indices.Count > value && m_Indices.Count > 1) { m_Indices.RemoveAt(m_Indices.Count - 1); m_Topology.RemoveAt(m_Topology.Count - 1); }
            }
        }

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0];
            m_UV = new Vector2[0]; m_UV2 = new Vector2[0]; m_Colors = new Color[0];
            m_Indices.Clear(); m_Indices.Add(new int[0]);
            m_Topology.Clear(); m_Topology.Add(MeshTopology.Triangles);
            bounds = new Bounds();
        }
        public void SetVertices(List<Vector3> v) => m_Vertices = v.ToArray();
        public void SetVertices(Vector3[] v) => m_Vertices = (Vector3[])v.Clone();
        public void GetVertices(List<Vector3> v) { v.Clear(); v.AddRange(m_Vertices); }
        public void SetNormals(List<Vector3> n) => m_Normals = n.ToArray();
        public void SetNormals(Vector3[] n) => m_Normals = (Vector3[])n.Clone();
        public void GetNormals(List<Vector3> n) { n.Clear(); n.AddRange(m_Normals); }
        public void GetColors(List<Color> c) { c.Clear(); c.AddRange(m_Colors); }
        /// <summary>
        /// Channels other than 0 and 1 are dropped without notice, where Unity keeps up to eight UV
        /// channels; the GetUVs overloads likewise return channel 1's data for any channel but 0.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) m_UV = uvs.ToArray(); else if (channel == 1) m_UV2 = uvs.ToArray(); }
        public void SetUVs(int channel, Vector2[] uvs) { if (channel == 0) m_UV = (Vector2[])uvs.Clone(); else if (channel == 1) m_UV2 = (Vector2[])uvs.Clone(); }
        /// <summary>
        /// The z component of each UV is lost in the conversion to Vector2, where Unity stores
        /// three-component UVs.
        /// </summary>
        public void SetUVs(int channel, List<Vector3> uvs) => SetUVs(channel, uvs.ConvertAll(v => (Vector2)v));
        public void GetUVs(int channel, List<Vector3> uvs) { uvs.Clear(); foreach (Vector2 v in channel == 0 ? m_UV : m_UV2) uvs.Add(v); }
        public void GetUVs(int channel, List<Vector2> uvs) { uvs.Clear(); uvs.AddRange(channel == 0 ? m_UV : m_UV2); }
        public void SetTriangles(int[] t, int submesh) => SetTriangles(t, submesh, true);
        public void SetTriangles(int[] t, int submesh, bool calculateBounds) => SetIndices(t, MeshTopology.Triangles, submesh, calculateBounds);
        public void SetTriangles(List<int> t, int submesh) => SetIndices(t.ToArray(), MeshTopology.Triangles, submesh, true);
        public void SetTriangles(List<int> t, int submesh, bool calculateBounds) => SetIndices(t.ToArray(), MeshTopology.Triangles, submesh, calculateBounds);
        public void GetTriangles(List<int> triangles, int submesh) { triangles.Clear(); triangles.AddRange(GetTriangles(submesh)); }
        public int[] GetTriangles(int submesh) => m_Topology[submesh] == MeshTopology.Triangles ? (int[])m_Indices[submesh].Clone() : new int[0];
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => SetIndices(indices, topology, submesh, true);
        public void SetIndices(List<int> indices, MeshTopology topology, int submesh, bool calculateBounds) => SetIndices(indices.ToArray(), topology, submesh, calculateBounds);
        public void SetIndices(List<int> indices, MeshTopology topology, int submesh) => SetIndices(indices.ToArray(), topology, submesh, true);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
        {
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            m_Indices[submesh] = (int[])indices.Clone();
            m_Topology[submesh] = topology;
            if (calculateBounds) RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            Bounds b = new Bounds(); b.SetMinMax(min, max); bounds = b;
        }
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int s = 0; s < m_Indices.Count; s++)
            {
                if (m_Topology[s] != MeshTopology.Triangles) continue;
                int[] t = m_Indices[s];
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 fn = Vector3.Cross(m_Vertices[t[i + 1]] - m_Vertices[t[i]], m_Vertices[t[i + 2]] - m_Vertices[t[i]]);
                    n[t[i]] += fn; n[t[i + 1]] += fn; n[t[i + 2]] += fn;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
        public void Optimize() { }

        internal static Mesh CreatePrimitiveMesh(PrimitiveType type)
        {
            Mesh m = new Mesh { name = type.ToString() };
            if (type == PrimitiveType.Quad || type == PrimitiveType.Plane)
            {
                // A Plane is a single quad of two triangles spanning -5 to 5, where Unity's plane
                // of the same size is subdivided into a grid.
                float h = type == PrimitiveType.Plane ? 5f : 0.5f;
                m.vertices = type == PrimitiveType.Plane
                    ? new[] { new Vector3(-h, 0, -h), new Vector3(h, 0, -h), new Vector3(-h, 0, h), new Vector3(h, 0, h) }
                    : new[] { new Vector3(-h, -h, 0), new Vector3(h, -h, 0), new Vector3(-h, h, 0), new Vector3(h, h, 0) };
                m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
                m.triangles = type == PrimitiveType.Plane ? new[] { 0, 2, 1, 2, 3, 1 } : new[] { 0, 3, 1, 3, 0, 2 };
            }
            else
            {
                // Every type other than Quad and Plane, Sphere included, gets this eight-vertex
                // cube; because corners are shared, the normals computed below point diagonally,
                // where Unity's cube has 24 vertices with flat face normals and its sphere is a
                // real sphere.
                Vector3[] c = new Vector3[8];
                for (int i = 0; i < 8; i++) c[i] = new Vector3((i & 1) != 0 ? 0.5f : -0.5f, (i & 2) != 0 ? 0.5f : -0.5f, (i & 4) != 0 ? 0.5f : -0.5f);
                m.vertices = c;
                m.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
            }
            m.RecalculateNormals();
            return m;
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Returns the shared mesh itself, so edits reach every user of it, where Unity's mesh
        /// getter first replaces it with a copy owned by this filter.
        /// </summary>
        public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                if (f == null || f.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds lb = f.sharedMesh.bounds; Bounds wb = new Bounds(transform.TransformPoint(lb.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    wb.Encapsulate(transform.TransformPoint(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) != 0 ? 1 : -1, (i & 2) != 0 ? 1 : -1, (i & 4) != 0 ? 1 : -1))));
                return wb;
            }
        }
        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set => m_Materials = new[] { value }; }
        /// <summary>
        /// material returns the shared material and materials the same instances, where Unity's
        /// getters instantiate copies for this renderer.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
        public Material[] materials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }
        /// <summary>
        /// Only enabled and activeInHierarchy are checked, where Unity reports whether any camera
        /// renders the object.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];
        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>Casts the ray against this collider's bounds only.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Physics.RaycastOne(this, ray, out hitInfo, maxDistance);
        /// <summary>
        /// Bounds come from the Renderer on the same GameObject, so BoxCollider center and size and
        /// MeshCollider sharedMesh have no effect; without a Renderer the collider is a point at
        /// the transform's position.
        /// </summary>
        public Bounds bounds => GetComponent<Renderer>()?.bounds ?? new Bounds(transform.position, Vector3.zero);
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        /// <summary>
        /// Always returns a new shader, never null, where Unity returns null for a name it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source) { shader = source.shader; name = source.name; renderQueue = source.renderQueue; foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value; foreach (var k in source.m_Keywords) m_Keywords.Add(k); }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        private T Get<T>(string key, T fallback) => m_Props.TryGetValue(key, out object v) && v is T t ? t : fallback;
        public void SetFloat(string name, float v) => m_Props[name] = v;
        public void SetFloat(int id, float v) => m_Props["#" + id] = v;
        public void SetInt(string name, int v) => m_Props[name] = (float)v;
        public void SetInteger(string name, int v) => m_Props[name] = (float)v;
        public void SetColor(string name, Color v) => m_Props[name] = v;
        public void SetColor(int id, Color v) => m_Props["#" + id] = v;
        public Color GetColor(string name) => Get(name, Color.white);
        public void SetVector(string name, Vector4 v) => m_Props[name] = v;
        public void SetTexture(string name, Texture v) => m_Props[name] = v;
        public void SetTexture(int id, Texture v) => m_Props["#" + id] = v;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public void SetTextureScale(string name, Vector2 v) => m_Props[name + "_ST.scale"] = v;
        public void SetOverrideTag(string tag, string value) => m_Props["tag:" + tag] = value;
        public void EnableKeyword(string k) => m_Keywords.Add(k);
        public void DisableKeyword(string k) => m_Keywords.Remove(k);
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14 }
    public enum TextureWrapMode { Clamp = 1 }
    public enum FilterMode { Bilinear = 1 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public class Texture : Object
    {
        private static long s_NextPtr = 0x1000;
        private readonly IntPtr m_NativePtr = new IntPtr(System.Threading.Interlocked.Add(ref s_NextPtr, 0x10));
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureDimension dimension { get; set; } = TextureDimension.Tex2D;
        /// <summary>A handle that stands for the GPU texture; the same for the texture's whole life.</summary>
        public IntPtr GetNativeTexturePtr() => m_NativePtr;
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height, format, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear)
        {
            this.width = width; this.height = height; this.format = format;
            m_Pixels = new Color[width * height];
        }
        public TextureFormat format { get; private set; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = c; }
        /// <summary>
        /// A length mismatch copies the shorter count, where Unity rejects an array of the wrong
        /// size.
        /// </summary>
        public void SetPixels(Color[] colors) { Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length)); }
        public void SetPixels(int x, int y, int w, int h, Color[] colors)
        {
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(x + i, y + j, colors[j * w + i]);
        }
        public void SetPixels32(Color32[] colors) => SetPixels(colors.Select(c => (Color)c).ToArray());
        public Color32[] GetPixels32() => m_Pixels.Select(c => (Color32)c).ToArray();
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Reinitialize(int w, int h) { width = w; height = h; m_Pixels = new Color[w * h]; return true; }
        public bool Resize(int w, int h) => Reinitialize(w, h);
        /// <summary>Copies pixels of the active render target; the stand-in has no frame buffer, so it reads black.</summary>
        public void ReadPixels(Rect source, int destX, int destY) => SetPixels(destX, destY, (int)source.width, (int)source.height, new Color[(int)source.width * (int)source.height]);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) => ReadPixels(source, destX, destY);
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
        public int depth { get; set; }
        public bool useMipMap { get; set; }
        public RenderTextureFormat format { get; set; }
        public static RenderTexture active { get; set; }
        private bool m_Created;
        public bool Create() { m_Created = true; return true; }
        public void Release() { m_Created = false; }
        /// <summary>
        /// Each call makes a new texture with no pooling, unlike Unity, which reuses released
        /// temporaries, and ReleaseTemporary only marks the texture released.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
        public static RenderTexture GetTemporary(int width, int height, int depth) => new RenderTexture(width, height, depth);
        public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format) => new RenderTexture(width, height, depth, format);
        public static void ReleaseTemporary(RenderTexture rt) { rt?.Release(); }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    public class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye { Mono = 2 }
        public enum GateFitMode { Horizontal = 2 }

        private readonly List<(CameraEvent evt, CommandBuffer buffer)> m_Buffers = new List<(CameraEvent, CommandBuffer)>();

        public static Camera main => FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public bool usePhysicalProperties { get; set; }
        public Vector2 sensorSize { get; set; } = new Vector2(36f, 24f);
        public float focalLength
        {
            get => sensorSize.y * 0.5f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            set => fieldOfView = 2f * Mathf.Atan(sensorSize.y * 0.5f / value) * Mathf.Rad2Deg;
        }
        public GateFitMode gateFit { get; set; } = GateFitMode.Horizontal;
        public float stereoSeparation { get; set; } = 0.022f;
        public int targetDisplay { get; set; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width);
        public int pixelHeight => targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height);
        private float? m_Aspect;
        public float aspect { get => m_Aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => m_Aspect = value; }

        private Matrix4x4? m_Projection;
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Projection.HasValue) return m_Projection.Value;
                if (orthographic) return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set => m_Projection = value;
        }
        /// <summary>View matrix: camera space looks down -Z (OpenGL convention), as in the engine.</summary>
        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.worldToLocalMatrix;

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector4 c = projectionMatrix * (worldToCameraMatrix * new Vector4(p.x, p.y, p.z, 1f));
            float w = c.w != 0f ? c.w : 1f;
            Vector3 cam = worldToCameraMatrix.MultiplyPoint3x4(p);
            return new Vector3((c.x / w + 1f) * 0.5f, (c.y / w + 1f) * 0.5f, -cam.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
            Vector3 near = inv.MultiplyPoint(new Vector3(v.x * 2f - 1f, v.y * 2f - 1f, -1f));
            Vector3 far = inv.MultiplyPoint(new Vector3(v.x * 2f - 1f, v.y * 2f - 1f, 1f));
            Vector3 dir = (far - near).normalized;
            float along = Vector3.Dot(dir, transform.forward);
            if (orthographic) return near + transform.forward * (v.z - nearClipPlane);
            Vector3 eye = transform.position;
            Vector3 d = (near - eye).normalized;
            return eye + d * (v.z / Vector3.Dot(d, transform.forward));
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z));
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 a = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 b = ViewportToWorldPoint(new Vector3(v.x, v.y, farClipPlane));
            return new Ray(a, b - a);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));

        public static float VerticalToHorizontalFieldOfView(float v, float aspectRatio) => 2f * Mathf.Atan(Mathf.Tan(v * Mathf.Deg2Rad * 0.5f) * aspectRatio) * Mathf.Rad2Deg;

        /// <summary>
        /// Renders nothing, so a targetTexture keeps whatever it held.
        /// </summary>
        public void Render() { }
        /// <summary>
        /// Reports success without rendering the cubemap.
        /// </summary>
        public bool RenderToCubemap(RenderTexture cube) => true;
        public bool RenderToCubemap(RenderTexture cube, int faceMask) => true;
        public bool RenderToCubemap(RenderTexture cube, int faceMask, MonoOrStereoscopicEye eye) => true;

        /// <summary>
        /// Command buffers are only kept in a list and never run, where Unity executes them at the
        /// given camera event.
        /// </summary>
        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer) => m_Buffers.Add((evt, buffer));
        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer) => m_Buffers.Remove((evt, buffer));
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2 }
    public enum LightShadows { None = 0, Soft = 2 }
    public enum LightRenderMode { ForcePixel = 1 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public float innerSpotAngle { get; set; } = 21.8f;
        public LightShadows shadows { get; set; }
        public LightRenderMode renderMode { get; set; }
        public int cullingMask { get; set; } = -1;
        public Texture cookie { get; set; }
        public uint renderingLayerMask { get; set; } = 1;
    }

    public static class GL
    {
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private delegate void RenderingEvent(int eventID);
        /// <summary>Calls the native plugin's render-event callback (a <c>void(*)(int)</c>) with the event id, as the render thread would.</summary>
        public static void IssuePluginEvent(IntPtr callback, int eventID)
        {
            // The callback runs synchronously on the calling thread, where Unity queues the event
            // for the render thread.
            if (callback != IntPtr.Zero) System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer<RenderingEvent>(callback)(eventID);
        }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// These Blit overloads and CopyTexture below move no pixels, so a destination Texture2D
        /// keeps its own pixel data.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset) { }
        public static void CopyTexture(Texture src, Texture dst) { }
        public static void CopyTexture(Texture src, int srcElement, int srcMip, Texture dst, int dstElement, int dstMip) { }
        public static void CopyTexture(Texture src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight, Texture dst, int dstElement, int dstMip, int dstX, int dstY) { }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Light sun { get; set; }
        public static DefaultReflectionMode defaultReflectionMode { get; set; }
        public static AmbientMode ambientMode { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider?.transform;
    }

    public struct LayerMask
    {
        private int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        /// <summary>The project's layer names (project settings, which a host fills in) and the built-in ones.</summary>
        public static readonly Dictionary<string, int> Layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };
        public static int NameToLayer(string layerName) => Layers.TryGetValue(layerName, out int layer) ? layer : -1;
    }

    public static class Physics
    {
        /// <summary>Casts the ray against the bounds of every active collider in the scene (from inside them, where it leaves them).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, -1);
        /// <summary>
        /// The overloads without a layer mask use -1, every layer, where Unity's default mask
        /// leaves out the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, -1);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float best = maxDistance; bool hit = false;
            foreach (Collider c in Object.FindObjectsByType<Collider>(FindObjectsSortMode.None))
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                if (IntersectBounds(ray, b, out float d) && d < best)
                {
                    best = d; hit = true;
                    // The normal is the reversed ray direction, not the surface normal Unity
                    // reports.
                    hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c, normal = -ray.direction };
                }
            }
            return hit;
        }
        internal static bool RaycastOne(Collider c, Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!IntersectBounds(ray, c.bounds, out float d) || d > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c, normal = -ray.direction };
            return true;
        }
        private static bool IntersectBounds(Ray r, Bounds b, out float dist)
        {
            float tmin = 0f, tmax = float.PositiveInfinity; dist = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = r.origin[i], d = r.direction[i], mn = b.min[i], mx = b.max[i];
                if (Mathf.Abs(d) < 1e-8f) { if (o < mn || o > mx) return false; continue; }
                float t1 = (mn - o) / d, t2 = (mx - o) / d;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            // From inside the bounds the ray meets the collider where it leaves them, as a mesh
            // collider seen from inside (a room's walls) is met.
            dist = tmin > 0f ? tmin : tmax; return true;
        }
    }
}
