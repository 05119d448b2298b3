/*
 * Empty CaptureBase subclass registered in Unity's Add Component menu.
 */
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    /// <summary>
    /// Order 4 lists it after Screen's order 2 within the menu.
    /// </summary>
    [AddComponentMenu("AVPro Movie Capture/Capture From Texture", 4)]
    public class CaptureFromTexture : CaptureBase
    {
    }
}
