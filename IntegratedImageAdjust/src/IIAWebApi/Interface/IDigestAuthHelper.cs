/*
 * Sends GET requests and JSON POST requests authenticated with HTTP digest credentials, and
 * returns a string for each call.
 */
using System.Threading.Tasks;

namespace IIAWebApi.Interface
{
    public interface IDigestAuthHelper
    {
        Task<string> GetWithDigestAuthAsync(string url, string username, string password);
        Task<string> PostJsonWithDigestAuthAsync(string url, string username, string password, string jsonBody);
    }
}
