namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a DB server request that adds a media processor group.</summary>
    public class GroupDataModel
    {
        public string mediaProcGroupId { get; set; }

        public string mediaProcGroupName { get; set; }

        public string insertUserId { get; set; }

        public string updateUserId { get; set; }
    }
}
