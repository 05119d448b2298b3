/*
 * Sets up a 1280x720 render texture as this object's main texture and a list of nine reference
 * points, and checks four inspector values every frame. OnStart is not a Unity message, so the
 * texture and points exist only after other code calls it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContentAreaLayoutTest : MonoBehaviour
{
    public int LayoutWidth = 2;
    public int LayoutHeight = 1;
    public float BlendingH = 0.1f;
    public float BlendingV = 0.1f;
    public int LayoutCursorWidth = 2;
    public int LayoutCursorHeight = 1;

    private RenderTexture cookie;

    private int textuewWidth = 1280;
    private int textuewHeight = 720;

    private int layoutWidth = 2;
    private int layoutHeight = 1;

    private float blendingH = 0.1f;
    private float blendingV = 0.1f;

    private List<Vector2> cursors = new List<Vector2>();



    public void OnStart()
    {
        cookie = new RenderTexture(textuewWidth, textuewHeight, 0, RenderTextureFormat.ARGB32);
        cookie.wrapMode = TextureWrapMode.Clamp;
        cookie.useMipMap = false;
        cookie.filterMode = FilterMode.Bilinear;
        cookie.format = RenderTextureFormat.ARGB32;

        GetComponent<Renderer>().material.mainTexture = cookie;

        // The nine points are the corners, the edge midpoints and the center of the unit square,
        // in normalized coordinates.
        cursors.Add(new Vector2(0f, 0f));
        cursors.Add(new Vector2(1f, 0f));
        cursors.Add(new Vector2(0f, 1f));
        cursors.Add(new Vector2(1f, 1f));
        cursors.Add(new Vector2(0.5f, 0f));
        cursors.Add(new Vector2(0.5f, 1f));
        cursors.Add(new Vector2(0.5f, 0.5f));
        cursors.Add(new Vector2(0f, 0.5f));
        cursors.Add(new Vector2(1f, 0.5f));
    }

    private void Update()
    {
        // Update returns early while each public inspector value still equals its private
        // counterpart, and the floats are compared exactly.
        if (LayoutWidth == layoutWidth &&
            LayoutHeight == layoutHeight &&
            BlendingH == blendingH &&
            BlendingV == blendingV)
        {
            return;
        }
    }
}
