/*
 * Empty CaptureBase subclass offered through Unity's Add Component menu.
 */
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    /// <summary>
    /// Order 2 lists it after the Camera entry's order 1.
    /// </summary>
    [AddComponentMenu("AVPro Movie Capture/Capture From Screen", 2)]
    public class CaptureFromScreen : CaptureBase
    {
    }
}
