namespace IIAWebApi.ViewModel
{
    public class GenerateContentAreaViewModel
    {
    }
}
