namespace IIAWebApi.ViewModel
{
    public class MediaProcessorDispDevicesViewModel
    {
    }
}
