namespace IIAWebApi.ViewModel
{
    public class AdjustmentSaveResponse
    {
    }
}
