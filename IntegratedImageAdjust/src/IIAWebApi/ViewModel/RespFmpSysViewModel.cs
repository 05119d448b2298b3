namespace IIAWebApi.ViewModel
{
    /// <summary>Reply of a media processor's playlist web interface.</summary>
    public class RespFmpSysViewModel
    {
        public string status { get; set; }
    }
}
