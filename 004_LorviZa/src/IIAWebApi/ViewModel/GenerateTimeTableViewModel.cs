namespace IIAWebApi.ViewModel
{
    public class GenerateTimeTableViewModel
    {
    }
}
