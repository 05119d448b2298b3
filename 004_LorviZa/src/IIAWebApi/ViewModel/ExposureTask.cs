namespace IIAWebApi.ViewModel
{
    public class ExposureTask
    {
    }
}
