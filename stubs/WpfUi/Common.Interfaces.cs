// Stand-in for WPF-UI's Wpf.Ui.Common.Interfaces.INavigationAware.
namespace Wpf.Ui.Common.Interfaces
{
    /// <summary>
    /// A page or view model told when navigation enters or leaves it.
    /// </summary>
    public interface INavigationAware
    {
        void OnNavigatedTo();

        void OnNavigatedFrom();
    }
}

namespace Wpf.Ui.Common.Interfaces
{
    /// <summary>
    /// A view that exposes its view model.
    /// </summary>
    public interface INavigableView<out T>
    {
        T ViewModel { get; }
    }
}
