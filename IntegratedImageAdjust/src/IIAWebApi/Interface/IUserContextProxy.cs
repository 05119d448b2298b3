using IIA.WebApi.DataModel;
using IIAWebApi.Interface;

namespace IIAWebApi.Interface
{
    /// <summary>
    /// Proxy interface to provide access to user context services
    /// </summary>
    public interface IUserContextProxy
    {
        /// <summary>
        /// Gets the current user's context.
        /// </summary>
        /// <returns>The current user's data model.</returns>
        UserContextDataModel GetCurrentUser();
    }
}
