/*
 * Empty CaptureBase subclass listed in Unity's Add Component menu.
 */
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    /// <summary>
    /// No order is given, so Unity uses its default order of 0.
    /// </summary>
    [AddComponentMenu("AVPro Movie Capture/Capture From Camera360ODS")]
    public class CaptureFromCamera360ODS : CaptureBase
    {
    }
}
