namespace IIAWebApi.ViewModel
{
    /// <summary>Request that puts a display device ("Projector" or another type) at a place of the projector layout.</summary>
    public class ProjectorDispDevicesViewModel
    {
        public string type { get; set; } = "";

        public string displayDeviceId { get; set; } = "";

        public LayoutPositionViewModel layoutPosition { get; set; } = new LayoutPositionViewModel();
    }
}
