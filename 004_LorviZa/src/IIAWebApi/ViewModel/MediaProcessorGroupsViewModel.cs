namespace IIAWebApi.ViewModel
{
    public class MediaProcessorGroupsViewModel
    {
    }
}
