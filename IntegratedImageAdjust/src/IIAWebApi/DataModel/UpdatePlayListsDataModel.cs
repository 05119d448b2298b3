namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a DB server request that renames a playlist.</summary>
    public class UpdatePlayListsDataModel
    {
        public string playlistName { get; set; }

        public string updateUserId { get; set; }
    }
}
