namespace IIA.WebApi.DataModel
{
    /// <summary>A project as the DB server returns it; the web API passes it on as it came.</summary>
    public class ProjectDataModel
    {
    }
}
