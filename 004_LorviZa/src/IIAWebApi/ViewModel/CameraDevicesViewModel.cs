namespace IIAWebApi.ViewModel
{
    public class CameraDevicesViewModel
    {
    }
}
