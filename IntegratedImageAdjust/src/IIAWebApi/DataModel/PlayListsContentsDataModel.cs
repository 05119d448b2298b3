namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a DB server request that adds a content to a playlist.</summary>
    public class PlayListsContentsDataModel
    {
        public string contentId { get; set; }

        public int contentOrder { get; set; }

        public string duration { get; set; }

        public string insertUserId { get; set; }

        public string playlistId { get; set; }

        public string updateUserId { get; set; }
    }
}
