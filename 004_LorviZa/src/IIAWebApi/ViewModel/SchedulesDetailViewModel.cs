namespace IIAWebApi.ViewModel
{
    public class SchedulesDetailViewModel
    {
    }
}
