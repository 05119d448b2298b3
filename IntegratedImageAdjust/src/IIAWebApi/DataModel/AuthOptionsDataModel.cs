using Microsoft.AspNetCore.Authentication;

namespace IIA.WebApi.DataModel
{
    /// <summary>
    /// Options of the header-token authentication scheme of the web API (AuthHandler).
    /// </summary>
    public class AuthOptionsDataModel : AuthenticationSchemeOptions
    {
        /// <summary>The scheme the controllers require ([Authorize(AuthenticationSchemes = "UniqueIdAuth")]).</summary>
        public const string DefaultScheme = "UniqueIdAuth";

        /// <summary>The request header that carries the token.</summary>
        public string HeaderKey { get; set; }
    }
}
