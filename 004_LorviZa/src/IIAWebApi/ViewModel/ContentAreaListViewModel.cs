namespace IIAWebApi.ViewModel
{
    public class ContentAreaListViewModel
    {
    }
}
