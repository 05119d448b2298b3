namespace IIAWebApi.ViewModel
{
    public class SearchProjectorRequest
    {
    }
}
