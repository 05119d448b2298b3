namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a DB server request that renames a content.</summary>
    public class UpdateContentsDataModel
    {
        public string contentName { get; set; }

        public string updateUserId { get; set; }
    }
}
