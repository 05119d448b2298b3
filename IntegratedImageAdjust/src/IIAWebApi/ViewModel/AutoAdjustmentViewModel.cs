namespace IIAWebApi.ViewModel
{
    /// <summary>An exposure auto-adjustment request: one camera of the content area, or all when empty.</summary>
    public class AutoAdjustmentViewModel
    {
        public string CameraId { get; set; } = "";
    }
}
