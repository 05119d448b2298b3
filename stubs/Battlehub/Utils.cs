// Stand-in for Battlehub.Utils (and Battlehub.Utils.URP, and RTCommon.GraphicsUtility): the screen-scale, approximate-compare and
// bounds helpers the LorviZa.View3D scripts call, and the URP surface type.
using UnityEngine;

namespace Battlehub.Utils
{
    public static class MathHelper
    {
        public static bool Approximately(Vector3 a, Vector3 b, float epsilon = 0.0001f) => (a - b).sqrMagnitude <= epsilon * epsilon;
        public static bool Approximately(float a, float b, float epsilon = 0.0001f) => Mathf.Abs(a - b) <= epsilon;
    }

    public static class TransformUtility
    {
        /// <summary>The world bounds of the renderers under the transforms.</summary>
        public static Bounds CalculateBounds(Transform[] transforms)
        {
            Bounds b = new Bounds(); bool first = true;
            foreach (Transform t in transforms)
                foreach (Renderer r in t.GetComponentsInChildren<Renderer>())
                {
                    if (first) { b = r.bounds; first = false; } else b.Encapsulate(r.bounds);
                }
            if (first && transforms.Length > 0) b = new Bounds(transforms[0].position, Vector3.zero);
            return b;
        }
        public static Bounds CalculateBounds(Transform t) => CalculateBounds(new[] { t });
    }
}

namespace Battlehub.RTCommon
{
    public static class GraphicsUtility
    {
        /// <summary>World size of one screen unit at <paramref name="position"/>, so a gizmo keeps its on-screen size.</summary>
        public static float GetScreenScale(Vector3 position, Camera camera)
        {
            if (camera == null) return 1f;
            float h = camera.pixelHeight;
            if (camera.orthographic) return camera.orthographicSize * 2f / h * 90f;
            Transform t = camera.transform;
            float distance = Vector3.Dot(position - t.position, t.forward);
            float scale = 2f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            return scale / h * 90f;
        }
    }
}

namespace Battlehub.Utils.URP
{
    public enum SurfaceType { Opaque = 0, Transparent = 1 }
}
