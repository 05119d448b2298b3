/*
 * Each call creates a dependency-injection scope, resolves IUserContext from it and returns that
 * service's current user. The scope is disposed when the method returns, after the result has been
 * built.
 */
using IIA.WebApi.DataModel;
using IIAWebApi.Interface;
using Microsoft.Extensions.DependencyInjection;
using System;
namespace IIAWebApi.Helper
{
    public class UserContextProxy : IUserContextProxy
    {
        private readonly IServiceProvider _serviceProvider;

        public UserContextProxy(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public UserContextDataModel GetCurrentUser()
        {
            using var scope = _serviceProvider.CreateScope();
            // GetRequiredService throws if IUserContext is not registered, instead of returning
            // null.
            var userContext = scope.ServiceProvider.GetRequiredService<IUserContext>();
            return userContext.GetCurrentUser();
        }
    }
}
