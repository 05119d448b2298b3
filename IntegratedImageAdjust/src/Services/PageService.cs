/*
 * Resolves navigation pages from the service container given at construction, throwing
 * InvalidOperationException for any requested type that is not a FrameworkElement before the
 * container is asked.
 */
using System;
using System.Windows;
using Wpf.Ui.Mvvm.Contracts;

namespace LorviZa.Services
{
    /// <summary>
    /// Gives the navigation control its pages from the application's service container, where
    /// App registers them.
    /// </summary>
    public class PageService : IPageService
    {
        private readonly IServiceProvider _serviceProvider;

        public PageService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public T GetPage<T>() where T : class
        {
            if (!typeof(FrameworkElement).IsAssignableFrom(typeof(T)))
            {
                throw new InvalidOperationException("The page should be a WPF control.");
            }
            // A type that is not registered comes back as null, not as an exception, so callers
            // must handle a null page.
            return (T)_serviceProvider.GetService(typeof(T));
        }

        public FrameworkElement GetPage(Type pageType)
        {
            if (!typeof(FrameworkElement).IsAssignableFrom(pageType))
            {
                throw new InvalidOperationException("The page should be a WPF control.");
            }
            // Same rule as the generic overload; null here likewise means the type is not
            // registered.
            return _serviceProvider.GetService(pageType) as FrameworkElement;
        }
    }
}
