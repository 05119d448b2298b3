/*
 * Fetches the simulator's projector model parameters as a list, asynchronously.
 */
using ProjectorSettingSimulator.ProjectorModel.Json;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IIAWebApi.Interface
{
    public interface ISIMService
    {
        Task<List<ModelParameter>> GetAllProjector();
    }
}
