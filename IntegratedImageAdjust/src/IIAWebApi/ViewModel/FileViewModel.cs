namespace IIAWebApi.ViewModel
{
    /// <summary>A camera picture returned by the web API: file name, extension, size and the image in base64.</summary>
    public class FileViewModel
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public string Base64Value { get; set; }
    }
}
