namespace IIAWebApi.ViewModel
{
    public class CameraDetectionConfig
    {
    }
}
