namespace IIAWebApi.ViewModel
{
    public class CreateProjectViewModel
    {
    }
}
