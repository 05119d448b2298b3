namespace IIAWebApi.ViewModel
{
    /// <summary>Request that puts a camera into a content area's camera layout.</summary>
    public class CameraDevicesViewModel
    {
        public string cameraId { get; set; } = "";
    }
}
