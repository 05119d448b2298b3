using IIA.WebApi.DataModel;

namespace IIAWebApi.Interface;

/// <summary>
/// Interface to provide information about the current user.
/// This abstraction allows for dependency injection and loose coupling.
/// </summary>
public interface IUserContext
{
    /// <summary>
    /// Gets the current user's context.
    /// </summary>
    /// <returns>The current user's data model.</returns>
    UserContextDataModel GetCurrentUser();
}
