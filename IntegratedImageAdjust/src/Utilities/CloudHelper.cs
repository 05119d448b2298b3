/*
 * Registers, looks up and lists projects held by a project database web service over HTTP, and
 * maps the results into list items and storage text. Every request goes through
 * SendHttpRequestAsync, which adds the login token as a "tokeninfo" header and serialises any body
 * to JSON; the synchronous callers block on its task with .Result. An exception while sending
 * becomes a 500 response instead of a throw, so callers only check IsSuccessStatusCode and fall
 * back to empty objects or false. The remaining classes are JSON shapes whose property names match
 * the service's fields.
 */
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using LorviZa.Controls;
using LorviZa.SingletonModel;

namespace LorviZa.Utilities
{
    public class CloudHelper
    {
        /// <summary>
        /// Saves in replace style: an existing record with the same name is deleted by its id
        /// first, and the new record is posted only if that delete succeeded or nothing existed.
        /// Returns false if either request fails; a failed POST after a successful DELETE leaves no
        /// record.
        /// </summary>
        public bool CreateVssProjectToDB(RecentlyOpenedFileItemMode projectInfo, UploadConfigModel configInfo)
        {
            var retValue = true;
            var vssInfo = new
            {
                vss_project_name = projectInfo.ProjectName,
                vss_is_sim = projectInfo.IsSim,
                vss_is_os = projectInfo.IsOs,
                vss_is_cms = projectInfo.IsCms,
                vss_project_savedate = projectInfo.ProjectSaveDate,
                vss_has_mpcdi = configInfo.HasMpcdi,
                vss_file_size = configInfo.FileSize
            };
            string strTokenInfo = LoginHelper.UserTokenInfo;

            //0119区分新增还是编辑，编辑则删除再添加，新增则增加
            var vssInfoExist = GetVssProjectByID(projectInfo.ProjectName);
            // GetVssProjectByID returns an empty VssProjectInfo whose project_name is "" on any
            // failure, so a lookup error is handled like a missing project and the code goes
            // straight to POST.
            if (!string.IsNullOrEmpty(vssInfoExist.project_name))
            {
                var response = SendHttpRequestAsync(HttpMethod.Delete, $"{AppConfiguration.VssProjectDbUrl}/{Uri.EscapeDataString(vssInfoExist.project_id)}", null, strTokenInfo).Result;
                retValue = response.IsSuccessStatusCode;
            }

            if (retValue == true)
            {
                var response = SendHttpRequestAsync(HttpMethod.Post, AppConfiguration.VssProjectDbUrl, vssInfo, strTokenInfo).Result;
                retValue = response.IsSuccessStatusCode;
            }
            return retValue;
        }

        /// <summary>
        /// Fetches one record by name, escaping it into the URL path, e.g. "A B" becomes "A%20B".
        /// Returns a new empty VssProjectInfo for a non-success status or a JSON null body;
        /// malformed JSON still throws from the deserializer.
        /// </summary>
        public VssProjectInfo GetVssProjectByID(string vssProjectName)
        {
            var retValue = new VssProjectInfo();
            var response = SendHttpRequestAsync(HttpMethod.Get, $"{AppConfiguration.VssProjectDbUrl}/{Uri.EscapeDataString(vssProjectName)}", null, LoginHelper.UserTokenInfo).Result;
            
            if (response.IsSuccessStatusCode)
            {
                var responseContent = response.Content.ReadAsStringAsync().Result;
                
                retValue = JsonConvert.DeserializeObject<VssProjectInfo>(responseContent) ?? new VssProjectInfo();

                return retValue;
            }

            return retValue;

        }

        /// <summary>
        /// With no token nothing is sent and an empty list is returned, as on a failed request or a
        /// JSON null body.
        /// </summary>
        public List<VssProjectInfo> GetFilesList()
        {
            var retValue = new List<VssProjectInfo>();
            string strTokenInfo = LoginHelper.UserTokenInfo;
            if (!string.IsNullOrEmpty(strTokenInfo))
            {
                var response = SendHttpRequestAsync(HttpMethod.Get, AppConfiguration.VssProjectDbUrl, null, strTokenInfo).Result;
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = response.Content.ReadAsStringAsync().Result;
                    retValue = JsonConvert.DeserializeObject<List<VssProjectInfo>>(responseContent) ?? new List<VssProjectInfo>();

                    return retValue;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Compares project_name exactly and case-sensitively against the full list, so an empty or
        /// failed list gives false.
        /// </summary>
        public bool CheckProjectFileInCloud(string projectName)
        {

            var retValue = false;

            var listCloudFile = GetFilesList();

            retValue = listCloudFile.Any(mm => mm.project_name == projectName);

            return retValue;
        }

        /// <summary>
        /// The URL is used as given, so callers pass absolute URLs built from AppConfiguration.
        /// Request and client are disposed when the method returns; with the default
        /// ResponseContentRead the body is buffered before SendAsync completes, so it stays
        /// readable afterwards.
        /// </summary>
        public async Task<HttpResponseMessage> SendHttpRequestAsync(
            HttpMethod method,
            string relativeUrl,
            object? requestData = null,
            string? tokenInfo = null,
            CancellationToken cancellationToken = default,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            try
            {
                using var request = new HttpRequestMessage(method, relativeUrl);

                if (!string.IsNullOrEmpty(tokenInfo))
                {
                    request.Headers.Add("tokeninfo", tokenInfo);
                }

                if (requestData != null)
                {
                    var json = JsonConvert.SerializeObject(requestData);
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                using var httpClient = new HttpClient();
                return await httpClient.SendAsync(request, completionOption, cancellationToken);
            }
            catch (Exception ex)
            {
                // Cancellation, connection failures and invalid URLs all end here and come back as
                // a 500 carrying the exception message, so callers never see the exception itself.
                return new HttpResponseMessage(System.Net.HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent(ex.Message, Encoding.UTF8, "text/plain"),
                    ReasonPhrase = "NetworkOrServiceError"
                };
            }

        }
        /// <summary>
        /// Rebuilds the list from scratch: each record becomes an item with no local path and
        /// IsExistsInS3 set, and is cloud-only unless a recent local item has the same project name
        /// or a save folder whose last segment equals it, e.g. a local C:\Work\Demo matches a cloud
        /// project named Demo.
        /// </summary>
        public static void FillCloudFile(List<VssProjectInfo> vssProjects, ObservableCollection<RecentlyOpenedFileItemMode> CloudFileItems)
        {
            CloudFileItems.Clear();
            foreach (var cur in vssProjects)
            {
                // Determine whether this cloud project is also found among the local recent files
                var inLocalList = GlobalRecentlyOpenedService.Instance.RecentlyOpenedFileItems.Any(item =>
                    (!string.IsNullOrEmpty(item.ProjectSavePath) &&
                     new DirectoryInfo(item.ProjectSavePath).Name == cur.project_name) ||
                    item.ProjectName == cur.project_name);

                // ToLocalTime leaves a Local-kind date unchanged and treats an Unspecified one as
                // UTC.
                var vssfile = new RecentlyOpenedFileItemMode()
                {
                    ProjectName = cur.project_name,
                    ProjectSavePath = "",
                    ProjectSaveDate = cur.vss_project_savedate.ToLocalTime(),
                    IsSim = cur.vss_is_sim,
                    IsCms = cur.vss_is_cms,
                    IsOs = cur.vss_is_os,
                    IsExistsInS3 = true,
                    IsOnlyInS3 = !inLocalList,
                    IsSelected = false,
                    VssProjectId = cur.project_id
                };
                CloudFileItems.Add(vssfile);
            }

        }

        /// <summary>
        /// Text is written only when an account name came back, so an empty StorageInfo from a
        /// failed fetch leaves the previous text in place.
        /// </summary>
        public static void FillVssCloudInfo(VssCloudInfo Instance,StorageInfo info)
        {
            if (!string.IsNullOrEmpty(info.account))
            {
                Instance.StorageText = $"Storage: {ByteToGB(info.usedSize)} GB / {ByteToGB(info.totalSzie)} GB";
                Instance.AccountText = "Account: " + info.account;
            }

        }

        /// <summary>
        /// Returns a new StorageInfo with a null account and zero sizes when there is no token or
        /// the request fails, which FillVssCloudInfo then ignores.
        /// </summary>
        public StorageInfo GetVssCloudInfo()
        {
            if (!string.IsNullOrEmpty(LoginHelper.UserTokenInfo))
            {
                var response = SendHttpRequestAsync(HttpMethod.Get, AppConfiguration.GetStorageInfoUrl, null, LoginHelper.UserTokenInfo).Result;
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = response.Content.ReadAsStringAsync().Result;
                    var retValue = JsonConvert.DeserializeObject<StorageInfo>(responseContent) ?? new StorageInfo();

                    return retValue;
                }
                else
                {
                    return new StorageInfo();
                }
            }
            else
            {
                return new StorageInfo();
            }
        }

        /// <summary>
        /// Converts to 1024-based GB and truncates, not rounds, to two decimals. Zero gives "0.00",
        /// but any positive size under 0.01 GB shows "0.01". Example: 1,610,612,736 bytes is 1.5
        /// GB, shown "1.50"; 10,000 bytes is raised to "0.01".
        /// </summary>
        private static string ByteToGB(long bytes)
        {
            if (bytes == 0)
                return "0.00";
            double gb = bytes / 1024.0 / 1024.0 / 1024.0;
            if (gb < 0.01)
                gb = 0.01;
            double gbTruncated = Math.Truncate(gb * 100) / 100.0;
            return gbTruncated.ToString("0.00");
        }
    }
    /// <summary>
    /// Either entry may be null when the service returns no data for that file.
    /// </summary>
    public class PostPresignedApiResponse
    {
        public int code { get; set; }
        public PostPresignedData? vss { get; set; }
        public PostPresignedData? mpcdi { get; set; }
    }

    public class PostPresignedData
    {
        public string uploadUrl { get; set; }
        public Dictionary<string, string> formFields { get; set; }
        public string objectKey { get; set; }
    }

    public class UploadPresignedRequest
    {
        public string? vssFileName { get; set; }
        public string? mpcdiFileName { get; set; }
        public string? projectName { get; set; }
        public long uploadFileSize { get; set; }
    }
    /// <summary>
    /// project_id and project_name default to empty strings, which callers use to detect a missing
    /// record.
    /// </summary>
    public class VssProjectInfo
    {
        public string project_id { get; set; } = "";
        public string project_name { get; set; } = "";
        public bool vss_is_sim { get; set; }
        public bool vss_is_os { get; set; }
        public bool vss_is_cms { get; set; }
        public DateTime vss_project_savedate { get; set; }
    }

    public class VssRMFPRequestLoginDataModel
    {
        public string account { get; set; } = "";
        public string password { get; set; } = "";
    }

    public class LoginResponseModel
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public int StatusCode { get; set; }
        
        /// <summary>
        /// 账户名称
        /// </summary>
        public string? AccountName { get; set; }
        
        /// <summary>
        /// 令牌信息
        /// </summary>
        public string? TokenInfo { get; set; }
        
        /// <summary>
        /// 组名
        /// </summary>
        public string? GroupName { get; set; }
    }
    public class UploadConfigModel
    {
        public string VssProjectName { get; set; } = "";
        public string VssProjectPath { get; set; } = "";
        public string VssFileName { get; set; } = "";
        public string VssTempZipPath { get; set; } = "";

        public string MpcdiTempSavePath { get; set; } = "";
        public string MpcdiFileName { get; set; } = "";
        public string MpcdiTempZipPath { get; set; } = "";

        public bool HasMpcdi { get; set; }

        public long FileSize { get; set; }


    }

    public class CloudBusinessException : Exception
    {
        public CloudBusinessException(string message) : base(message) { }
    }

    public class DeleteCloudRequest
    {
        public string projectId { get; set; }
    }

    /// <summary>
    /// usedSize and totalSzie are byte counts passed to ByteToGB.
    /// </summary>
    public class StorageInfo
    {
        public string account { get; set; }
        public long usedSize { get; set; }
        public long totalSzie { get; set; }
    }
}
