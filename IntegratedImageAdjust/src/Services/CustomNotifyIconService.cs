using Wpf.Ui.Mvvm.Contracts;

namespace LorviZa.Services
{
    /// <summary>
    /// The application's tray-icon service, registered for the UI library; the program shows no
    /// tray icon of its own.
    /// </summary>
    public class CustomNotifyIconService : INotifyIconService
    {
    }
}
