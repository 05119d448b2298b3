/*
 * Builds a user model from the current request's principal, copying its claims and the value of
 * its TokenInfo claim. A missing TokenInfo claim gives an empty string. With no active
 * HttpContext, it returns a new model and copies nothing.
 */
using IIA.WebApi.DataModel;
using IIAWebApi.Interface;
using Microsoft.AspNetCore.Http;
namespace IIAWebApi.Helper
{
    public class UserContext : IUserContext
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        public UserContext(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }
        public UserContextDataModel GetCurrentUser()
        {
            UserContextDataModel result = new UserContextDataModel();
            var httpcontext = _httpContextAccessor.HttpContext;
            // Outside a request, for example on a background thread, HttpContext is null and the
            // bare model is returned.
            if (httpcontext == null) { return result; }
            var user = httpcontext.User;
            result.Claims = user.Claims;
            result.TokenInfo = user.FindFirst("TokenInfo")?.Value ?? string.Empty;
            return result;
        }
    }
}
