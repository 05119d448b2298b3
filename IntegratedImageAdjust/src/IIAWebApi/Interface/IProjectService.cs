/*
 * Updates a project from data of any type T and imports a project by id. The user context is
 * optional.
 */
using IIA.WebApi.DataModel;
using IIAWebApi.Model;
using System.Threading.Tasks;

namespace IIAWebApi.Interface
{
    public interface IProjectService
    {
        /// <summary>
        /// T has no constraint, and the call returns the updated project model.
        /// </summary>
        Task<ResultModel<IIA.WebApi.DataModel.ProjectDataModel>> UpdateProject<T>(int project_id, T data, IIA.WebApi.DataModel.UserContextDataModel? user = null);
        Task<ResultModel> ImportProject(int project_id);
    }
}
