namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a DB server request that changes a media processor.</summary>
    public class UpdateMediaProcessorsDataModel
    {
        public string mediaProcName { get; set; }

        public string ipAddress { get; set; }

        public string userName { get; set; }

        public string password { get; set; }

        public string updateUserId { get; set; }
    }
}
