using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>State of the feature-detection task of a content area.</summary>
    public class FeatureDetectionTaskResult
    {
        public string TaskId { get; set; } = "";

        public string Status { get; set; } = "";

        public string Reliability { get; set; } = "";

        public List<DetectionRate> DetectionRate { get; set; } = new List<DetectionRate>();
    }
}
