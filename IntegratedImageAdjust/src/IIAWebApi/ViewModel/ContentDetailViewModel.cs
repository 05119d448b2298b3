namespace IIAWebApi.ViewModel
{
    /// <summary>A content (still image or movie) returned by the web API.</summary>
    public class ContentDetailViewModel
    {
        public string id { get; set; } = "";

        public string name { get; set; } = "";

        public string path { get; set; } = "";

        public string type { get; set; } = "";

        public string duration { get; set; } = "";

        public string base64value { get; set; } = "";

        public long fileSize { get; set; }
    }
}
