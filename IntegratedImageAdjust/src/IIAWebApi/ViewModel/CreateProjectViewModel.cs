using IIA.WebApi.DataModel;

namespace IIAWebApi.ViewModel
{
    /// <summary>Reply of the DB server to a project update: the project as stored.</summary>
    public class CreateProjectViewModel
    {
        public ProjectDataModel data { get; set; }
    }
}
