namespace IIAWebApi.ViewModel
{
    /// <summary>Camera layout of a content area: layout type, number of cameras and their direction.</summary>
    public class CamerasLayoutViewModel
    {
        public string layoutType { get; set; } = "";

        public int unitCount { get; set; }

        public string arrangementDirection { get; set; } = "";
    }
}
