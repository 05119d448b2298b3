using System.Collections.Generic;
using System.Security.Claims;

namespace IIA.WebApi.DataModel
{
    /// <summary>
    /// The caller of a web API request: the claims of its authentication and the token it sent
    /// (header "tokeninfo"), which is passed on to the DB server.
    /// </summary>
    public class UserContextDataModel
    {
        public IEnumerable<Claim> Claims { get; set; } = new List<Claim>();

        public string TokenInfo { get; set; } = string.Empty;
    }
}
