namespace IIAWebApi.ViewModel
{
    public class AdjustmentViewModel
    {
    }
}
