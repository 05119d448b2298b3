namespace IIAWebApi.ViewModel
{
    /// <summary>Progress of feature detection for one camera.</summary>
    public class DetectionRate
    {
        public string CameraName { get; set; } = "";

        public int Progress { get; set; }
    }
}
