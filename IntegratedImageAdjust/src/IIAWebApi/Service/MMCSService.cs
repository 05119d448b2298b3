/*
 * Wraps the device management server's HTTP API: Start logs in with a fixed user and a password
 * that the helper hashes and upper-cases, and returns a session id that GetDeviceIdList,
 * GetDeviceDetailList and End then send in their JSON bodies. Calls are meant to run in that
 * order, with Start first, then the queries, then End with the same session id. Each request is a
 * JSON POST through the injected helper. Failures become result objects rather than exceptions,
 * except in End.
 */
using IIAWebApi.Constant;
using IIAWebApi.DataModel;
using IIAWebApi.Interface;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Linq;

namespace IIAWebApi.Service
{
    public class MMCSService : IMMCSService
    {
        /// <summary>
        /// Does the serialisation, hashing and HTTP posts; the service keeps no other state between
        /// calls.
        /// </summary>
        private readonly IHelper _helper;

        public MMCSService(IHelper helper) 
        {
            _helper = helper;
        }

        /// <summary>
        /// Opens a session on the device management server; any failure, HTTP or thrown, is
        /// reported as Result 1002 with an empty Info.
        /// </summary>
        public async Task<MMCSStartRespDataModel> Start()
        {
            MMCSStartRespDataModel output = new MMCSStartRespDataModel();

            try
            {
                string url = UriConstant.MMCSStartUri;
                // The password is not sent as given: the helper's hash of it is upper-cased before
                // serialisation, so the server has to match that exact text.
                var data = new MMCSStartRequestDataModel
                {
                    user = UriConstant.MMCSUser,
                    password = _helper.ComputeSha256Hash(UriConstant.MMCSPassword).ToUpper()
                };
                string requestJson = _helper.JsonConvertSerializeObject(data);

                var response = await _helper.PostAsync(url, requestJson, "application/json");

                // A non-success status is not thrown; it is mapped to the same 1002 result as an
                // exception below.
                if (response.IsSuccessStatusCode)
                {
                    var result = response.Content.ReadAsStringAsync();
                    output = _helper.JsonConvertDeserializeObject<MMCSStartRespDataModel>(result.Result);
                }
                else
                {
                    output = new MMCSStartRespDataModel { Info = new MMSStartSessionIdDataModel(), Result = 1002, };
                }
            }
            catch (Exception ex)
            {
                output = new MMCSStartRespDataModel { Info = new MMSStartSessionIdDataModel(), Result = 1002, };
            }

            return output;
        }

        /// <summary>
        /// Failures give Result 1002 with an empty list, so callers can iterate Info without a null
        /// check.
        /// </summary>
        public async Task<MMCSDeviceIdListRespDataModel> GetDeviceIdList(string sessionId)
        {
            MMCSDeviceIdListRespDataModel output = new MMCSDeviceIdListRespDataModel();

            try
            {
                string url = UriConstant.MMCSDeviceIdListUri;
                // The list request reuses the session model, so its body carries only the session
                // id.
                var data = new MMSStartSessionIdDataModel { SessionId = sessionId };
                string requestJson = _helper.JsonConvertSerializeObject(data);

                var response = await _helper.PostAsync(url, requestJson, "application/json");

                if (response.IsSuccessStatusCode)
                {
                    var result = response.Content.ReadAsStringAsync();
                    output = _helper.JsonConvertDeserializeObject<MMCSDeviceIdListRespDataModel>(result.Result);
                }
                else
                {
                    output = new MMCSDeviceIdListRespDataModel { Info = new List<MMCSStartDeviceIdDataModel>(), Result = 1002, };
                }
            }
            catch (Exception ex)
            {
                output = new MMCSDeviceIdListRespDataModel { Info = new List<MMCSStartDeviceIdDataModel>(), Result = 1002, };
            }

            return output;
        }

        /// <summary>
        /// Queries devices one by one, in order, and keeps only detail entries whose Result is 0;
        /// failed lookups add nothing.
        /// </summary>
        public async Task<List<MMCSDeviceDetailDataModel>> GetDeviceDetailList(List<string> deviceIds, string sessionId)
        {
            List<MMCSDeviceDetailDataModel> result = new List<MMCSDeviceDetailDataModel>();

            foreach (var deviceId in deviceIds)
            {
                var reponse = await SearchDeviceDetail(deviceId, sessionId);

                // SearchDeviceDetail fills Info with an empty list on failure, so this check just
                // skips devices that returned nothing.
                if (reponse.Info.Any())
                {
                    foreach (var item in reponse.Info)
                    {
                        // Entries whose Result is not 0 are dropped, e.g. a device returning
                        // entries with Result 0 and 5 adds only the first.
                        if (item.Result == 0)
                        {
                            result.Add(item);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Errors are not caught here, unlike the other calls, so a failed request reaches the
        /// caller.
        /// </summary>
        public async Task End(string sessionId)
        {
            string url = UriConstant.MMCSEndUri;
            var data = new MMSStartSessionIdDataModel { SessionId = sessionId };
            string requestJson = _helper.JsonConvertSerializeObject(data);

            // The response is not inspected, so a non-success status completes normally; only
            // thrown errors reach the caller.
            await _helper.PostAsync(url, requestJson, "application/json");
        }

        /// <summary>
        /// SearchDeviceDetail
        /// </summary>
        private async Task<MMCSDeviceDetailRespDataModel> SearchDeviceDetail(string deviceId, string sessionId)
        {
            MMCSDeviceDetailRespDataModel output = new MMCSDeviceDetailRespDataModel();

            try
            {
                string url = UriConstant.MMCSDeviceDetailUri;
                var data = new MMCSSearchDeviceDetailDataModel
                {
                    SessionId = sessionId,
                    DeviceId = deviceId
                };
                string requestJson = _helper.JsonConvertSerializeObject(data);

                var response = await _helper.PostAsync(url, requestJson, "application/json");

                if (response.IsSuccessStatusCode)
                {
                    var result = response.Content.ReadAsStringAsync();
                    output = _helper.JsonConvertDeserializeObject<MMCSDeviceDetailRespDataModel>(result.Result);
                }
                else
                {
                    // On failure Info is an empty list and Result keeps its default, unlike the
                    // public calls that set 1002; GetDeviceDetailList reads only Info.
                    output = new MMCSDeviceDetailRespDataModel { Info = new List<MMCSDeviceDetailDataModel>() };
                }
            }
            catch (Exception ex)
            {
                output = new MMCSDeviceDetailRespDataModel { Info = new List<MMCSDeviceDetailDataModel>() };
            }

            return output;
        }
    }
}
