namespace IIAWebApi.ViewModel
{
    public class ProjectorDispDevicesViewModel
    {
    }
}
