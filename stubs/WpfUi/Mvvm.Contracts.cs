// Stand-in for WPF-UI's Wpf.Ui.Mvvm.Contracts: the service interfaces that IntegratedImageAdjust registers and calls.
using System;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Appearance;
using Wpf.Ui.Controls.Interfaces;

namespace Wpf.Ui.Mvvm.Contracts
{
    /// <summary>
    /// Window that hosts the navigation control and its frame.
    /// </summary>
    public interface INavigationWindow
    {
        Frame GetFrame();

        INavigation GetNavigation();

        bool Navigate(Type pageType);

        void SetPageService(IPageService pageService);

        void ShowWindow();

        void CloseWindow();
    }

    /// <summary>
    /// Drives a navigation control from outside the window.
    /// </summary>
    public interface INavigationService
    {
        INavigation GetNavigationControl();

        void SetNavigationControl(INavigation navigation);

        void SetPageService(IPageService pageService);

        bool Navigate(Type pageType);
    }

    /// <summary>
    /// Supplies page instances (for example from the DI container) to the navigation control.
    /// </summary>
    public interface IPageService
    {
        T GetPage<T>() where T : class;

        FrameworkElement GetPage(Type pageType);
    }

    /// <summary>
    /// Reads and sets the application theme.
    /// </summary>
    public interface IThemeService
    {
        ThemeType GetTheme();

        bool SetTheme(ThemeType themeType);
    }

    /// <summary>Task-bar state service; IntegratedImageAdjust only registers it.</summary>
    public interface ITaskBarService
    {
    }

    /// <summary>Snackbar service; IntegratedImageAdjust only registers it.</summary>
    public interface ISnackbarService
    {
    }

    /// <summary>Dialog service; IntegratedImageAdjust only registers it.</summary>
    public interface IDialogService
    {
    }

    /// <summary>Tray icon service; IntegratedImageAdjust registers its own implementation.</summary>
    public interface INotifyIconService
    {
    }
}
