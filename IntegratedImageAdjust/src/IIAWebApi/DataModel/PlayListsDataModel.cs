namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a DB server request that adds a playlist.</summary>
    public class PlayListsDataModel
    {
        public string playlistId { get; set; }

        public string playlistName { get; set; }

        public string contentAspectRatio { get; set; }

        public string insertUserId { get; set; }
    }
}
