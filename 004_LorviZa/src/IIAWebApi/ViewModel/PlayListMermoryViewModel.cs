namespace IIAWebApi.ViewModel
{
    public class PlayListMermoryViewModel
    {
    }
}
