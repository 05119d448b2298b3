namespace IIAWebApi.ViewModel
{
    /// <summary>One media processor of a group.</summary>
    public class MediaProcessorsViewModel
    {
        public string id { get; set; }

        public string name { get; set; }

        public string ipAddress { get; set; }

        public string status { get; set; }
    }
}
