namespace IIAWebApi.ViewModel
{
    public class PlayListViewModel
    {
    }
}
