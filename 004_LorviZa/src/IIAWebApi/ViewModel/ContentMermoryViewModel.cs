namespace IIAWebApi.ViewModel
{
    public class ContentMermoryViewModel
    {
    }
}
