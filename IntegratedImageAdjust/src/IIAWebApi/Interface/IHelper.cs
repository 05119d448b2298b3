/*
 * Shared helpers: HTTP verbs that return the raw response, file and Base64 conversions, Newtonsoft
 * JSON wrappers, database calls made through URLs with an optional user context, a list of local
 * IPv4 addresses and SHA-256 hashing.
 */
using IIAWebApi.Model;
using Newtonsoft.Json;
using IIA.WebApi.DataModel;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;


namespace IIAWebApi.Interface
{
    public interface IHelper
    {
        Task<HttpResponseMessage> GetAsync(string uri);

        /// <summary>
        /// mediaType sets the content type under which requestStr is sent, and defaults to
        /// application/json. PutAsync uses it the same way.
        /// </summary>
        Task<HttpResponseMessage> PostAsync(string uri, string requestStr, string mediaType = "application/json");

        Task<HttpResponseMessage> PutAsync(string uri, string requestStr, string mediaType = "application/json");

        Task<HttpResponseMessage> DeleteAsync(string uri);

        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);

        bool IsFileTypeAllowed(string fileName);
        /// <summary>
        /// ConvertBase64DataToByte and ConvertToBase64ByteToString form an inverse pair between
        /// Base64 text and bytes.
        /// </summary>
        byte[] ConvertBase64DataToByte(string base64Data);
        string ConvertToBase64ByteToString(byte[] bytes);

        string GenerateSafeFileName(string originalFileName);

        string ConvertFileToBase64(string filePath);

        long GetFileSize(string filePath);

        string JsonConvertSerializeObject<T>(T data, JsonSerializerSettings settings = null);

        T JsonConvertDeserializeObject<T>(string value);

        List<T> JsonConvertDeserializeObjectList<T>(string value);
        List<string> GetAllIPv4Addresses();
        /// <summary>
        /// The four database calls send to a URL and wrap the reply in a ResultModel. user may be
        /// left null.
        /// </summary>
        Task<ResultModel> CreateToDB(string url, string requestStr, UserContextDataModel? user = null);
        Task<ResultModel> DeleteToDB(string url, UserContextDataModel? user = null);
        Task<ResultModel> UpdateToDB(string url, string requestStr, UserContextDataModel? user = null);
        Task<ResultModel> SelectToDB(string url, UserContextDataModel? user = null);
        string ComputeSha256Hash(string password);
    }
}
