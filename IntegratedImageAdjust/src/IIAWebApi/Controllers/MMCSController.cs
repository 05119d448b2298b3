/*
 * Exposes one POST route that returns device details from the MMCS service. It opens a session
 * with Start and lists device ids under that session. It then asks for the details of those ids
 * and returns them with status 200. The session is closed in a finally block whenever Start
 * reported Result 0, so error and exception paths close it too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IIAWebApi.Constant;
using IIAWebApi.Interface;
using IIAWebApi.DataModel;
using Microsoft.AspNetCore.Authorization;
using IIAWebApi.Model;

namespace IIAWebApi.Controllers
{
    /// <summary>
    /// Requests must pass the UniqueIdAuth scheme, and routes sit under api/geo/.
    /// </summary>
    [Authorize(AuthenticationSchemes = "UniqueIdAuth")]
    [Microsoft.AspNetCore.Mvc.Route("api/geo/")]
    [Microsoft.AspNetCore.Mvc.ApiController]
    public class MMCSController : BaseController
    {
        private readonly IHelper _helper;
        private readonly IMMCSService _service;

        public MMCSController(IHelper helper, IMMCSService service)
        {
            _helper = helper;
            _service = service;
        }
        

        /// <summary>
        /// getDeviceIdList
        /// </summary>
        /// <returns></returns>
        [Microsoft.AspNetCore.Mvc.HttpPost("get-device-list")]
        public async Task<Microsoft.AspNetCore.Mvc.IActionResult> GetDeviceList()
        {
            // Start runs before the try, so an exception from Start is not turned into a 500 by
            // the catch, and the finally block does not run for it.
            var sessionInfo = await _service.Start();
            try
            {
                if (sessionInfo.Result == 0)
                {
                    //Start健常に場合
                    var idList = await _service.GetDeviceIdList(sessionInfo.Info.SessionId);
                    // Needs both a non-empty Info list and Result 0. An empty list gives the same
                    // 500 reply as a failed call.
                    if (idList.Info.Any() && idList.Result == 0)
                    {
                        var deviceIdList = idList.Info.Select(mm => mm.DeviceId).ToList();
                        var result = await _service.GetDeviceDetailList(deviceIdList,sessionInfo.Info.SessionId);
                        return StatusCodeExtend(200, "", result);
                    }
                    else
                    {
                        return StatusCodeExtend(500, "Get Device List Error");
                    }
                }
                else
                {
                    return StatusCodeExtend(500, "Get Device List Error");
                }
            }
            catch (Exception ex)
            {
                return StatusCodeExtend(500, ex.Message);
            }
            finally
            {
                // Runs after the reply has been built, on success, error and exception paths
                // alike, but only when a session id was actually issued.
                if (sessionInfo.Result == 0)
                {
                    await _service.End(sessionInfo.Info.SessionId);
                }
            }
        }

    }
}
