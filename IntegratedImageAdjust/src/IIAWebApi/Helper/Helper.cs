/*
 * Provides shared utilities behind IHelper. Thin HTTP wrappers create and dispose their own
 * HttpClient on each call. File, base64 and file-name helpers turn failures into empty or zero
 * results. JSON helpers over Newtonsoft replace a null result with a new instance or an empty
 * list. A local IPv4 lister and a SHA-256 hex hasher round it out. Four ToDB methods send a
 * request with a tokeninfo header, taken from the given user or else from IUserContextProxy, and
 * fold the outcome into a ResultModel.
 */
using IIAWebApi.Model;
using IIAWebApi.Interface;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Management;
using System.IO.Compression;
using SharpCompress.Common;
using SharpCompress.Archives;
using System.Data;
using IIAWebApi.Constant;
using IIA.WebApi.DataModel;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.IO;
using System.Linq;
namespace IIAWebApi.Helper
{
    public class Helper : IIAWebApi.Interface.IHelper
    {
        /// <summary>
        /// The proxy is consulted only when a ToDB call is given no user.
        /// </summary>
        private readonly IUserContextProxy _userContextProxy;
        public Helper(IUserContextProxy userContextProxy)
        {
            _userContextProxy = userContextProxy;
        }
        /// <summary>
        /// The client is disposed when the method returns; GetAsync buffers the body by default, so
        /// the returned response stays readable and the caller owns it.
        /// </summary>
        public async Task<HttpResponseMessage> GetAsync(string uri)
        {
            using var httpClient = new HttpClient();
            return await httpClient.GetAsync(uri);
        }

        public async Task<HttpResponseMessage> PostAsync(string uri, string requestStr, string mediaType = "application/json")
        {
            using var httpClient = new HttpClient();
            // A null or empty requestStr sends the POST with no body at all, rather than with
            // empty content.
            if (string.IsNullOrEmpty(requestStr))
            {
                return await httpClient.PostAsync(uri, null);
            }
            // The body is UTF-8 with the given media type, which defaults to application/json.
            var jsonStr = new StringContent(requestStr, System.Text.Encoding.UTF8, mediaType);
            return await httpClient.PostAsync(uri, jsonStr);
        }

        public async Task<HttpResponseMessage> PutAsync(string uri, string requestStr, string mediaType = "application/json")
        {
            using var httpClient = new HttpClient();
            // This mirrors PostAsync: a null or empty requestStr sends the PUT with no body.
            if (string.IsNullOrEmpty(requestStr))
            {
                return await httpClient.PutAsync(uri, null);
            }
            var jsonStr = new StringContent(requestStr, System.Text.Encoding.UTF8, mediaType);
            return await httpClient.PutAsync(uri, jsonStr);
        }

        public async Task<HttpResponseMessage> DeleteAsync(string uri)
        {
            using var httpClient = new HttpClient();
            return await httpClient.DeleteAsync(uri);
        }

        /// <summary>
        /// The request object is neither disposed nor altered here; it stays with the caller.
        /// </summary>
        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            using var httpClient = new HttpClient();
            return await httpClient.SendAsync(request);
        }

        /// <summary>
        /// Matches on the lowercased extension, so "photo.JPG" gives ".jpg" and passes, while
        /// "photo.png" and a name with no extension ("") fail.
        /// </summary>
        public bool IsFileTypeAllowed(string fileName)
        {
            var permited = new List<string> { ".jpg", ".jpeg" };
            string fileExtned = Path.GetExtension(fileName).ToLower();
            return permited.Any(mm => mm == fileExtned);
        }

        /// <summary>
        /// Input that is not valid base64 returns an empty array instead of throwing, so an empty
        /// result can mean either empty input or bad input; "AQID", for example, decodes to {1, 2,
        /// 3}.
        /// </summary>
        public byte[] ConvertBase64DataToByte(string base64Data)
        {
            try
            {
                return Convert.FromBase64String(base64Data);
            }
            catch
            {
                return new byte[0];
            }
        }

        public string ConvertToBase64ByteToString(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// A missing file raises FileNotFoundException inside the try, where it is caught, so
        /// missing and unreadable files both give string.Empty and a console message.
        /// </summary>
        public string ConvertFileToBase64(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException("The file was not found.", filePath);
                }

                byte[] imageArray = File.ReadAllBytes(filePath);
                string base64String = Convert.ToBase64String(imageArray);
                return base64String;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An error occurred: {ex.Message}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Each character the platform reports as invalid is replaced with '_' in the name part
        /// only. A timestamp with a five-digit year, 12-hour clock and milliseconds is then
        /// appended, followed by the original extension unchanged. Any directory part of the input
        /// is dropped by GetFileNameWithoutExtension.
        /// </summary>
        public string GenerateSafeFileName(string originalFileName)
        {
            string extension = Path.GetExtension(originalFileName);
            string nameWithoutExtension = Path.GetFileNameWithoutExtension(originalFileName);
            string safeName = Path.GetInvalidFileNameChars()
                .Aggregate(nameWithoutExtension, (current, c) => current.Replace(c, '_'));
            return $"{safeName}_{DateTime.Now.ToString("yyyyyMMddhhmmssfff")}{extension}";
        }

        /// <summary>
        /// Returns 0 for a missing file or any failure, which cannot be told apart from a genuinely
        /// empty file.
        /// </summary>
        public long GetFileSize(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return 0;
                }

                var fileInfo = new FileInfo(filePath);
                return fileInfo.Length;
            }
            catch
            {
                return 0;
            }
        }

        public string JsonConvertSerializeObject<T>(T data, JsonSerializerSettings? settings = null)
        {
            // Caller-supplied settings replace these defaults wholesale rather than being merged,
            // so passing settings can bring null properties back into the output.
            settings = settings ?? new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, Formatting = Newtonsoft.Json.Formatting.None };
            return JsonConvert.SerializeObject(data, settings);
        }

        public T JsonConvertDeserializeObject<T>(string value)
        {
            // JSON that deserializes to null, such as the literal null, falls back to a new T.
            // This requires T to have a public parameterless constructor. Malformed JSON still
            // throws from Newtonsoft.
            T? deserializeObject = JsonConvert.DeserializeObject<T>(value);
            if (deserializeObject == null)
            {
                return Activator.CreateInstance<T>();
            }

            return deserializeObject;
        }

        public List<T> JsonConvertDeserializeObjectList<T>(string value)
        {
            // A null list result becomes an empty list; malformed JSON still throws.
            return JsonConvert.DeserializeObject<List<T>>(value) ?? new List<T>();
        }

        public List<string> GetAllIPv4Addresses()
        {
            List<string> ipv4Addresses = new List<string>();

            // Get all network interfaces
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface ni in networkInterfaces)
            {
                // Filter out loopback and tunneling interfaces
                if (ni.OperationalStatus == OperationalStatus.Up &&
                    ni.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                    ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                {
                    IPInterfaceProperties ipProperties = ni.GetIPProperties();
                    foreach (UnicastIPAddressInformation address in ipProperties.UnicastAddresses)
                    {
                        // Keep non-loopback IPv4 addresses only
                        if (address.Address.AddressFamily == AddressFamily.InterNetwork &&
                            !IPAddress.IsLoopback(address.Address))
                        {
                            ipv4Addresses.Add(address.Address.ToString());
                        }
                    }
                }
            }
            return ipv4Addresses;
        }
        /// <summary>
        /// The token source is resolved before the try, so a failure while getting the current user
        /// escapes this method. A success status gives Created with the body in Data. A 401 gives
        /// Unauthorized, and any other failure status gives InternalServerError with the reason
        /// phrase. A thrown exception gives InternalServerError with its message.
        /// </summary>
        public async Task<ResultModel> CreateToDB(string url, string requestStr, UserContextDataModel user = null)
        {
            ResultModel result = new ResultModel();
            var token = user ?? _userContextProxy.GetCurrentUser();
            try
            {
                using var httpClient = new HttpClient();
                // The downstream service receives the caller's token in a header named tokeninfo.
                httpClient.DefaultRequestHeaders.Add("tokeninfo", token.TokenInfo);
                var jsonStr = new StringContent(requestStr, System.Text.Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(url, jsonStr);
                if (response.IsSuccessStatusCode)
                {
                    result.State = IIAWebApi.Constant.CustomizedStatusCode.Created;
                    // The body is read synchronously via .Result after the status check.
                    result.Data = response.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    result.State = response.StatusCode == System.Net.HttpStatusCode.Unauthorized ? IIAWebApi.Constant.CustomizedStatusCode.Unauthorized : IIAWebApi.Constant.CustomizedStatusCode.InternalServerError;
                    result.Message = response.ReasonPhrase ?? "";
                }
                return result;
            }
            catch(Exception ex)
            {
                result.State = IIAWebApi.Constant.CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
                return result;
            }
        }
        /// <summary>
        /// Follows the same flow as CreateToDB but with DELETE. On success only State is set to
        /// Deleted; Data is left at its default.
        /// </summary>
        public async Task<ResultModel> DeleteToDB(string url, UserContextDataModel user = null)
        {
            ResultModel result = new ResultModel();
            var token = user ?? _userContextProxy.GetCurrentUser();
            try
            {
                using var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("tokeninfo", token.TokenInfo);
                var response = await httpClient.DeleteAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var responseStr = response.Content.ReadAsStringAsync();
                    result.State = IIAWebApi.Constant.CustomizedStatusCode.Deleted;
                }
                else
                {
                    result.State = response.StatusCode == System.Net.HttpStatusCode.Unauthorized ? IIAWebApi.Constant.CustomizedStatusCode.Unauthorized : IIAWebApi.Constant.CustomizedStatusCode.InternalServerError;
                    result.Message = response.ReasonPhrase ?? "";
                }
                return result;
            }
            catch (Exception ex)
            {
                result.State = IIAWebApi.Constant.CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Follows the same flow as CreateToDB but with PUT, reporting Updated and placing the
        /// response body in Data.
        /// </summary>
        public async Task<ResultModel> UpdateToDB(string url, string requestStr,UserContextDataModel user=null)
        {
            ResultModel result = new ResultModel();
            var token = user ?? _userContextProxy.GetCurrentUser();
            try
            {
                using var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("tokeninfo", token.TokenInfo);
                var jsonStr = new StringContent(requestStr, System.Text.Encoding.UTF8, "application/json");
                var response = await httpClient.PutAsync(url, jsonStr);
                if (response.IsSuccessStatusCode)
                {
                    result.State = IIAWebApi.Constant.CustomizedStatusCode.Updated;
                    result.Data = response.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    result.State = response.StatusCode == System.Net.HttpStatusCode.Unauthorized ? IIAWebApi.Constant.CustomizedStatusCode.Unauthorized : IIAWebApi.Constant.CustomizedStatusCode.InternalServerError;
                    result.Message = response.ReasonPhrase ?? "";
                }
                return result;
            }
            catch (Exception ex)
            {
                result.State = IIAWebApi.Constant.CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Follows the same flow as CreateToDB but with GET and no body, reporting Ok and placing
        /// the response body in Data.
        /// </summary>
        public async Task<ResultModel> SelectToDB(string url,UserContextDataModel user=null)
        {
            ResultModel result = new ResultModel();
            var token = user ?? _userContextProxy.GetCurrentUser();
            try
            {
                using var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("tokeninfo", token.TokenInfo);
                var response = await httpClient.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    result.State = IIAWebApi.Constant.CustomizedStatusCode.Ok;
                    result.Data = response.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    result.State = response.StatusCode == System.Net.HttpStatusCode.Unauthorized ? IIAWebApi.Constant.CustomizedStatusCode.Unauthorized : IIAWebApi.Constant.CustomizedStatusCode.InternalServerError;
                    result.Message = response.ReasonPhrase ?? "";
                }
                return result;
            }
            catch (Exception ex)
            {
                result.State = IIAWebApi.Constant.CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
                return result;
            }
        }
        /// <summary>
        /// Null or empty input returns string.Empty rather than the hash of an empty string.
        /// Otherwise the UTF-8 bytes are hashed and each of the 32 bytes becomes two lowercase hex
        /// digits, giving 64 characters; a byte of 10, for example, becomes "0a".
        /// </summary>
        public string ComputeSha256Hash(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return string.Empty;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(password);
            using var sha256 = SHA256.Create();
            byte[] hash = sha256.ComputeHash(bytes);

            StringBuilder builder = new StringBuilder();
            foreach (byte b in hash)
            {
                builder.Append(b.ToString("x2")); // Convert to hex string
            }
            return builder.ToString();
        }
    }
}
