namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a project update on the DB server that links the project to a playlist.</summary>
    public class UpdateProjectPlaylistIdDataModel
    {
        public string playlist_id { get; set; }
    }
}
