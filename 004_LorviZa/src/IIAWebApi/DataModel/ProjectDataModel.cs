namespace IIA.WebApi.DataModel
{
    public class ProjectDataModel
    {
    }
}
