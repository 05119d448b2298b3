namespace IIAWebApi.ViewModel
{
    public class CameraListvViewModel
    {
    }
}
