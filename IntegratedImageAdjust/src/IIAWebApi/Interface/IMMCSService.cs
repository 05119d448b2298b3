/*
 * Opens a session with Start, then lists device ids and their details under that session id, and
 * closes the session with End.
 */
using IIAWebApi.DataModel;
using System.Collections.Generic;

namespace IIAWebApi.Interface;

using System.Threading.Tasks;

public interface IMMCSService
{
    Task<MMCSStartRespDataModel> Start();
    Task<MMCSDeviceIdListRespDataModel> GetDeviceIdList(string sessionId);
    Task End(string sessionId);
    /// <summary>
    /// deviceIds are the ids that GetDeviceIdList returns, and they are queried under the same
    /// sessionId.
    /// </summary>
    Task<List<MMCSDeviceDetailDataModel>> GetDeviceDetailList(List<string> deviceIds, string sessionId);
}
