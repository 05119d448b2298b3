namespace IIAWebApi.ViewModel
{
    /// <summary>Reply of sim/health: the server's time.</summary>
    public class HealthResult
    {
        public string timestamp { get; set; }
    }
}
