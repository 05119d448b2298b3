using System;

namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// Signals that an automatic adjustment on a non-flat or three-wide edge-blending layout should
    /// run once more (StartDetection catches it and retries one time).
    /// </summary>
    public class RetryAferEdgeblendingException : Exception
    {
    }
}
