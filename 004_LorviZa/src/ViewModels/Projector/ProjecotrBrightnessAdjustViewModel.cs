using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels.Projector
{
    public partial class ProjecotrBrightnessAdjustViewModel : ObservableObject
    {
    }
}
