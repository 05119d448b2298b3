namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a project update on the DB server that links the project to a simulation result.</summary>
    public class UpdateProjectSimIdDataModel
    {
        public int? sim_id { get; set; }
    }
}
