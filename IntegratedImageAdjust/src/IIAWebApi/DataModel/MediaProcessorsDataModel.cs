namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a DB server request that adds a media processor to a group.</summary>
    public class MediaProcessorsDataModel
    {
        public string mediaProcId { get; set; }

        public string mediaProcName { get; set; }

        public string ipAddress { get; set; }

        public string userName { get; set; }

        public string password { get; set; }

        public string mediaProcGroupId { get; set; }

        public string insertUserId { get; set; }
    }
}
