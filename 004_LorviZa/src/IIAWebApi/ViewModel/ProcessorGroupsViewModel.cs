namespace IIAWebApi.ViewModel
{
    public class ProcessorGroupsViewModel
    {
    }
}
