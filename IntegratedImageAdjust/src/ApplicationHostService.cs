/*
 * Starts the WPF user interface as a hosted service of the generic host. StartAsync first hands
 * the injected page service to the navigation service, then opens the main navigation window
 * unless an IIAMainWindow is already open. On that path every window type is resolved from the
 * service provider and kept in a field. The navigation window is then shown, and navigation to
 * HomeView is queued on the dispatcher so it runs after the show call returns. StopAsync does no
 * work.
 */
using Microsoft.Extensions.Hosting;
using LorviZa.Views.Pages;
using LorviZa.Views.Windows;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Wpf.Ui.Mvvm.Contracts;

namespace LorviZa
{
    /// <summary>
    /// Managed host of the application.
    /// </summary>
    public class ApplicationHostService : IHostedService
    {
       
        /// <summary>
        /// Source of all the window instances; whether each one is new or shared depends on how its
        /// type was registered.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        private readonly INavigationService _navigationService;
        private readonly IPageService _pageService;

        /// <summary>
        /// These stay null until HandleActivationAsync resolves them, and they stay null if an
        /// IIAMainWindow was already open at start.
        /// </summary>
        private INavigationWindow? _navigationWindow;
        private LeftFloatingWindow? _leftFloatingWindow;
        private RightFloatingWindow? _rightFloatingWindow;
        private CameraLayoutFloatingWindow? _cameraLayoutFloatingWindow;
        private CenterFloatingWindow? _centerFloatingWindow;
        private SimContentsCursorFloatingWindow? _simContentsCursorFloatingWindow;
        private SimFmpContentsCursorFloatingWindow? _simFmpContentsCursorFloatingWindow;
        private SimContentsMaskingAdjustFloatingWindow? _simContentsMaskingAdjustFloatingWindow;
        private ToolbarWindow? _geo3DToolbarWindow;
        private MenuWindow? _geo3DMenuWindow;

        /// <summary>
        /// Creates new application host.
        /// </summary>
        public ApplicationHostService(IServiceProvider serviceProvider,
                                      INavigationService navigationService,
                                      IPageService pageService)
        {
            _serviceProvider = serviceProvider;
            _navigationService = navigationService;
            _pageService = pageService;
        }

        /// <inheritdoc />
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            // Runs before activation so the page service is already set on the navigation service
            // when the first navigation is queued.
            PrepareNavigation();
            await HandleActivationAsync();
        }

        /// <inheritdoc />
        public async Task StopAsync(CancellationToken cancellationToken)
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// Creates main window during activation.
        /// </summary>
        private async Task HandleActivationAsync()
        {
            await Task.CompletedTask;

            // Guards against opening a second main window if the host is started again while a
            // IIAMainWindow already exists.
            if (!Application.Current.Windows.OfType<Views.IIAMainWindow>().Any()
                && _serviceProvider != null)
            {
                // GetService returns null for an unregistered type, and the as-cast gives null for
                // an instance of another type, so any of these fields may end up null.
                _navigationWindow = (_serviceProvider.GetService(typeof(INavigationWindow))) as INavigationWindow;
                _leftFloatingWindow = (_serviceProvider.GetService(typeof(LeftFloatingWindow))) as LeftFloatingWindow;
                _rightFloatingWindow = (_serviceProvider.GetService(typeof(RightFloatingWindow))) as RightFloatingWindow;
                _cameraLayoutFloatingWindow = (_serviceProvider.GetService(typeof(CameraLayoutFloatingWindow))) as CameraLayoutFloatingWindow;
                _centerFloatingWindow = (_serviceProvider.GetService(typeof(CenterFloatingWindow))) as CenterFloatingWindow;
                _simContentsCursorFloatingWindow = (_serviceProvider.GetService(typeof(SimContentsCursorFloatingWindow))) as SimContentsCursorFloatingWindow;
                _simFmpContentsCursorFloatingWindow = (_serviceProvider.GetService(typeof(SimFmpContentsCursorFloatingWindow))) as SimFmpContentsCursorFloatingWindow;
                _simContentsMaskingAdjustFloatingWindow = (_serviceProvider.GetService(typeof(SimContentsMaskingAdjustFloatingWindow))) as SimContentsMaskingAdjustFloatingWindow;
                _geo3DToolbarWindow = (_serviceProvider.GetService(typeof(ToolbarWindow))) as ToolbarWindow;
                _geo3DMenuWindow = (_serviceProvider.GetService(typeof(MenuWindow))) as MenuWindow;

                // The null-forgiving operator only silences the compiler; if INavigationWindow is
                // not registered, this call throws a NullReferenceException.
                _navigationWindow!.ShowWindow();

                // BeginInvoke queues the navigation on the current thread's dispatcher instead of
                // running it inline, and the DispatcherOperation is discarded, so StartAsync does
                // not wait for HomeView to load.
                _ = Dispatcher.CurrentDispatcher.BeginInvoke(() => _navigationWindow.Navigate(typeof(HomeView)));
            }

            await Task.CompletedTask;
        }

        private void PrepareNavigation()
        {
            _navigationService.SetPageService(_pageService);
        }
    }
}
