namespace IIAWebApi.ViewModel
{
    public class FMPDetailViewModel
    {
    }
}
