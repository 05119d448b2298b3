namespace IIAWebApi.ViewModel
{
    /// <summary>Request that adds a media processor: its name, address and login.</summary>
    public class GenerateMediaProcessorsViewModel
    {
        public int projectId { get; set; }

        public string name { get; set; } = "";

        public string ipAddress { get; set; } = "";

        public string userName { get; set; } = "";

        public string password { get; set; } = "";
    }
}
