namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a project update on the DB server that links the project to a content area.</summary>
    public class UpdateProjectAreaIdDataModel
    {
        public string content_area_id { get; set; }
    }
}
