using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>A content area with its projector and camera layout.</summary>
    public class ContentAreaDetailViewModel
    {
        public string id { get; set; } = "";

        public string name { get; set; } = "";

        public string type { get; set; } = "";

        public ContentAreaConfiguration configuration { get; set; } = new ContentAreaConfiguration();

        public List<string> displayDevices { get; set; } = new List<string>();

        public List<string> cameras { get; set; } = new List<string>();

        public string status { get; set; } = "";

        public class ContentAreaConfiguration
        {
            public ProjectorLayoutModel projectorLayout { get; set; } = new ProjectorLayoutModel();

            public CameraLayoutModel cameraLayout { get; set; } = new CameraLayoutModel();
        }

        public class ProjectorLayoutModel
        {
            public int unitHorizontal { get; set; }

            public int unitVertical { get; set; }

            public int stackLayer { get; set; }

            public string orientation { get; set; } = "";
        }

        public class CameraLayoutModel
        {
            public string layoutType { get; set; } = "";

            public int unitCount { get; set; }

            public string arrangementDirection { get; set; } = "";
        }
    }
}
