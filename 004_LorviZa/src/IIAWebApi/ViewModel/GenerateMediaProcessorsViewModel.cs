namespace IIAWebApi.ViewModel
{
    public class GenerateMediaProcessorsViewModel
    {
    }
}
