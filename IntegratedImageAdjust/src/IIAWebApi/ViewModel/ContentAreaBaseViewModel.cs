namespace IIAWebApi.ViewModel
{
    /// <summary>Request object the content-area services create before they work; it carries no fields.</summary>
    public class ContentAreaBaseViewModel
    {
    }
}
