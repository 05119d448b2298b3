/*
 * Empty MonoBehaviour, so attaching it adds no behaviour of its own.
 */
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    /// <summary>
    /// Placed in the same menu folder as the capture components.
    /// </summary>
    [AddComponentMenu("AVPro Movie Capture/Video Player Controller")]
    public class VideoPlayerController : MonoBehaviour
    {
    }
}
