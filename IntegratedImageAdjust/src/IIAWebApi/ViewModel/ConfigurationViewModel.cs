namespace IIAWebApi.ViewModel
{
    /// <summary>The projector and camera layout of a content area.</summary>
    public class ConfigurationViewModel
    {
        public ProjectorLayoutViewModel projectorLayout { get; set; } = new ProjectorLayoutViewModel();

        public CamerasLayoutViewModel cameraLayout { get; set; } = new CamerasLayoutViewModel();
    }
}
