/*
 * Resolves a window instance from the injected service provider by its type, passes the caller's
 * parameters to its view model, and shows it as a modal dialog centred on the owner. Both
 * ShowDialog overloads check that the type derives from Window and throw if the provider returns
 * no instance. The generic overload also returns the window once the dialog has closed.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using LorviZa.Services.Contracts;
using LorviZa.ViewModels;
using System;
using System.Windows;

namespace LorviZa.Services
{
    public class PopupWindowService: IPopupWindowService
    {
        private readonly IServiceProvider _serviceProvider;
        public PopupWindowService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public void ShowDialog(Type windowType, object owner, object paras)
        {
            // The type is checked before resolving, so a non-Window type fails with this message
            // rather than resolving to something the cast below turns into null.
            if (!typeof(Window).IsAssignableFrom(windowType))
                throw new InvalidOperationException($"The window class should be derived from {typeof(Window)}.");

            Window windowInstance = _serviceProvider.GetService(windowType) as Window;
            if (null == windowInstance)
                throw new InvalidOperationException("Window is not registered as service.");

            showDialogInParent(windowInstance, (Window)owner, paras);
        }

        public T ShowDialog<T>(object owner, object paras) where T : class
        {
            if (!typeof(Window).IsAssignableFrom(typeof(T)))
                throw new InvalidOperationException($"The window class should be derived from {typeof(Window)}.");
            // A null owner is allowed here and leaves the dialog without an owner.
            if (null != owner && !typeof(Window).IsAssignableFrom(owner.GetType()))
                throw new InvalidOperationException($"The window class should be derived from {typeof(Window)}.");

            Window? windowInstance = _serviceProvider.GetService(typeof(T)) as Window;
            if (null == windowInstance)
                throw new InvalidOperationException("Window is not registered as service.");

            showDialogInParent(windowInstance, (Window)owner, paras);
            return (T)Convert.ChangeType(windowInstance, typeof(T));
        }

        /// <summary>
        /// The DataContext must implement IBaseViewModel, and Initialize runs before the window is
        /// shown, so the view model holds the parameters before the dialog appears.
        /// </summary>
        private void showDialogInParent(Window windowInstance, Window owner, object paras)
        {
            ((IBaseViewModel)windowInstance.DataContext).Initialize(paras);

            if (null != owner)
            {
                windowInstance.Owner = owner;
            }
            windowInstance.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // This call blocks until the dialog closes.
            windowInstance.ShowDialog();
        }
    }
}
