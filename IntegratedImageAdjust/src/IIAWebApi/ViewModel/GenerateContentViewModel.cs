namespace IIAWebApi.ViewModel
{
    /// <summary>Request that registers a media file (by its name in the default folder) as content.</summary>
    public class GenerateContentViewModel
    {
        public int projectId { get; set; }

        public string name { get; set; } = "";
    }
}
