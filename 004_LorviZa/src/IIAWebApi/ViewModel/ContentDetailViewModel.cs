namespace IIAWebApi.ViewModel
{
    public class ContentDetailViewModel
    {
    }
}
