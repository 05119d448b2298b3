namespace IIAWebApi.ViewModel
{
    /// <summary>Address and credentials of one projector the web API connects to.</summary>
    public class ProjectorSettingsViewModel
    {
        public string ProjectorAddress { get; set; } = "";

        public uint Port { get; set; }

        public string User { get; set; } = "";

        public string NtPassword { get; set; } = "";

        public string PjPassword { get; set; } = "";
    }
}
