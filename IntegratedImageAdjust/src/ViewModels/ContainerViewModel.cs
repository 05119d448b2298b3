/*
 * Exposes one observable long, Left, with toolkit-generated change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels
{
    public partial class ContainerViewModel : ObservableObject
    {
        [ObservableProperty]
        private long _left;

    }
}
