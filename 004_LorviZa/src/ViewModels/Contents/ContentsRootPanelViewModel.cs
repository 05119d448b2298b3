using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentsRootPanelViewModel : ObservableObject
    {
    }
}
