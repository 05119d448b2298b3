namespace IIAWebApi.ViewModel
{
    public class AutoZoomShiftDto
    {
    }
}
