/*
 * Empty CaptureBase subclass shown in Unity's Add Component menu.
 */
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    /// <summary>
    /// Order -1 lists it above the Camera (1) and Screen (2) entries.
    /// </summary>
    [AddComponentMenu("AVPro Movie Capture/Capture From Camera360", -1)]
    public class CaptureFromCamera360 : CaptureBase
    {
    }
}
