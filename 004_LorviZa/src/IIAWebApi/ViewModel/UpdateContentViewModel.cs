namespace IIAWebApi.ViewModel
{
    public class UpdateContentViewModel
    {
    }
}
