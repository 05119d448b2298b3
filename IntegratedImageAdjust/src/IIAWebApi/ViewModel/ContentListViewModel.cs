namespace IIAWebApi.ViewModel
{
    /// <summary>One content of the contents list: file, format, resolution, play time and size.</summary>
    public class ContentListViewModel
    {
        public string id { get; set; }

        public string name { get; set; }

        public string type { get; set; }

        public string format { get; set; }

        public string resolution { get; set; }

        public string duration { get; set; }

        public string path { get; set; }

        public long filesize { get; set; }
    }
}
