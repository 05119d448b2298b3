namespace IIAWebApi.ViewModel
{
    public class GenerateScheduleViewModel
    {
    }
}
