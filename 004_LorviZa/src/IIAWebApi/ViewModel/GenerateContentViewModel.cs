namespace IIAWebApi.ViewModel
{
    public class GenerateContentViewModel
    {
    }
}
