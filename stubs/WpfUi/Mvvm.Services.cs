// Stand-in for WPF-UI's Wpf.Ui.Mvvm.Services: the service implementations that IntegratedImageAdjust registers.
using System;
using Wpf.Ui.Appearance;
using Wpf.Ui.Controls.Interfaces;
using Wpf.Ui.Mvvm.Contracts;

namespace Wpf.Ui.Mvvm.Services
{
    public class ThemeService : IThemeService
    {
        public ThemeType GetTheme() => Theme.GetAppTheme();

        public bool SetTheme(ThemeType themeType)
        {
            if (Theme.GetAppTheme() == themeType)
            {
                return false;
            }

            Theme.Apply(themeType);
            return true;
        }
    }

    /// <summary>
    /// This stub is empty, while WPF-UI's TaskBarService has methods to read and set the task-bar
    /// progress state.
    /// </summary>
    public class TaskBarService : ITaskBarService
    {
    }

    /// <summary>
    /// This stub is empty, while WPF-UI's SnackbarService has methods to set its snackbar control
    /// and show messages.
    /// </summary>
    public class SnackbarService : ISnackbarService
    {
    }

    /// <summary>
    /// This stub is empty, while WPF-UI's DialogService has methods to set and get its dialog
    /// control.
    /// </summary>
    public class DialogService : IDialogService
    {
    }

    /// <summary>
    /// Keeps the navigation control and page service, and navigates through the control.
    /// </summary>
    public class NavigationService : INavigationService
    {
        private INavigation _navigationControl;
        private IPageService _pageService;

        public INavigation GetNavigationControl() => _navigationControl;

        public void SetNavigationControl(INavigation navigation)
        {
            _navigationControl = navigation;
            if (_pageService != null)
            {
                _navigationControl.PageService = _pageService;
            }
        }

        public void SetPageService(IPageService pageService)
        {
            _pageService = pageService;
            if (_navigationControl != null)
            {
                _navigationControl.PageService = pageService;
            }
        }

        public bool Navigate(Type pageType)
        {
            return _navigationControl != null && _navigationControl.Navigate(pageType);
        }
    }
}
