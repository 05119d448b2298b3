namespace IIAWebApi.ViewModel
{
    public class DisplayDevicesViewModel
    {
    }
}
