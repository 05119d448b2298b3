namespace IIAWebApi.ViewModel
{
    public class TimeTableDetailViewModel
    {
    }
}
