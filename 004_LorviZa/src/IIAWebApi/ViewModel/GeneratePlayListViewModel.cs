namespace IIAWebApi.ViewModel
{
    public class GeneratePlayListViewModel
    {
    }
}
