namespace IIAWebApi.ViewModel
{
    /// <summary>Request of feature-detection: the pattern the camera looks for ("Color" or another).</summary>
    public class CameraDetectionConfig
    {
        public string DetectionPattern { get; set; } = "";
    }
}
