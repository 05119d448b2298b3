namespace IIAWebApi.ViewModel
{
    public class UpdatePlayListViewModel
    {
    }
}
