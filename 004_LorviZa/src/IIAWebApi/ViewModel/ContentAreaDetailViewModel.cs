namespace IIAWebApi.ViewModel
{
    public class ContentAreaDetailViewModel
    {
    }
}
