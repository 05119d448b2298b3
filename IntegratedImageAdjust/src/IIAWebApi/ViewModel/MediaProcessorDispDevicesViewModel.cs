using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>Request that puts media processor outputs, each with the projector it drives, into the projector layout.</summary>
    public class MediaProcessorDispDevicesViewModel
    {
        /// <summary>"Projector" when the outputs drive projectors.</summary>
        public string type { get; set; } = "";

        public List<MediaProcessorOutputViewModel> outputs { get; set; } = new List<MediaProcessorOutputViewModel>();

        public class MediaProcessorOutputViewModel
        {
            public string id { get; set; } = "";

            public LayoutPositionViewModel layoutPosition { get; set; } = new LayoutPositionViewModel();

            public ProjectorCredentialsViewModel projectorCredentials { get; set; } = new ProjectorCredentialsViewModel();
        }

        public class ProjectorCredentialsViewModel
        {
            public string projId { get; set; } = "";
        }
    }
}
