namespace IIA.WebApi.DataModel
{
    public class UpdateProjectAreaIdDataModel
    {
    }
}
