namespace IIAWebApi.ViewModel
{
    /// <summary>Request that creates or renames a media processor group.</summary>
    public class MediaProcessorGroupsViewModel
    {
        public int projectId { get; set; }

        public string name { get; set; } = "";
    }
}
