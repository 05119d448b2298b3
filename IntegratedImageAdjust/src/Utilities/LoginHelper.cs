/*
 * Signs a user in by posting the account and password to the configured login URL and blocking
 * until the reply arrives. A login counts only when the HTTP call succeeds and the reply body
 * reports status 200. The token is then kept in a static property and written to the saved
 * settings, and logout clears both copies and resets the shared cloud state.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using LorviZa.Utilities;
using LorviZa.SingletonModel;
using LorviZa.Controls;
using Newtonsoft.Json.Serialization;

namespace LorviZa.Utilities
{
    public class LoginHelper
    {
        /// <summary>
        /// Because this is static, every LoginHelper instance and UserLogout share one token; it
        /// starts empty and logout resets it to empty.
        /// </summary>
        public static string UserTokenInfo { get; set; } = "";

        public bool UserLogin(string userId, string userPassword)
        {
            CloudHelper cloudHelper = new CloudHelper();
            VssRMFPRequestLoginDataModel vssRm_FPRequestLoginDataModel = new VssRMFPRequestLoginDataModel()
            {
                account = userId,
                password = userPassword,
            };

            // Result blocks the calling thread until the request completes.
            HttpResponseMessage httpResponse = cloudHelper.SendHttpRequestAsync(HttpMethod.Post, AppConfiguration.LoginUrl, vssRm_FPRequestLoginDataModel).Result;
            if (httpResponse.IsSuccessStatusCode)
            {
                string json = httpResponse.Content.ReadAsStringAsync().Result;
                LoginResponseModel result = JsonConvert.DeserializeObject<LoginResponseModel>(json) ?? new LoginResponseModel();
                // A successful HTTP status is not enough; the body's own status code must also be
                // 200.
                if (result.StatusCode == 200)
                {
                    UserTokenInfo = result.TokenInfo;
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.UserInfoJson = UserTokenInfo;
                    Utilities.WriteSettingJson();

                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        public static void UserLogout()
        {
            UserTokenInfo = "";
            GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.UserInfoJson = "";
            Utilities.WriteSettingJson();
            VssCloudInfo.Instance.IsLoggedIn = false;
            GlobalCloudFileService.CloudFileItems.Clear();

            VssCloudInfo.Instance.StorageText = String.Empty;
            VssCloudInfo.Instance.AccountText = String.Empty;


        }
    }
}
