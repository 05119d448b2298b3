namespace IIAWebApi.ViewModel
{
    public class AutoAdjustmentViewModel
    {
    }
}
