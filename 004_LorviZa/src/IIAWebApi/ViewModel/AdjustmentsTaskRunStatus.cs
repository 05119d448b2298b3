namespace IIAWebApi.ViewModel
{
    public class AdjustmentsTaskRunStatus
    {
    }
}
