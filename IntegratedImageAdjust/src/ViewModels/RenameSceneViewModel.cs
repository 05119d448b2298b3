using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels
{
    public partial class RenameSceneViewModel : ObservableObject
    {
    }
}
