/*
 * Empty CaptureBase subclass, addable through Unity's Add Component menu.
 */
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    /// <summary>
    /// Menu order 1 lists it below lower-ordered entries such as Camera360 (-1).
    /// </summary>
    [AddComponentMenu("AVPro Movie Capture/Capture From Camera", 1)]
    public class CaptureFromCamera : CaptureBase
    {
    }
}
