namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a DB server request that adds a content (a movie with its duration).</summary>
    public class ContentsDataModel
    {
        public string contentId { get; set; }

        public string contentName { get; set; }

        public string contentType { get; set; }

        public string contentPath { get; set; }

        public string contentDuration { get; set; }

        public string insertUserId { get; set; }
    }
}
