namespace IIAWebApi.ViewModel
{
    /// <summary>One output of a media processor in the display-devices list.</summary>
    public class FmpOutPuts
    {
        public string id { get; set; } = "";

        public string type { get; set; } = "";

        public string model { get; set; } = "";

        public string ipAddress { get; set; } = "";

        public uint port { get; set; }
    }
}
