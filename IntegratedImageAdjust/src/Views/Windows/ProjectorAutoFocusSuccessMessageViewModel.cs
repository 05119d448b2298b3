/*
 * Holds the bindable state of the auto-focus result window: the layer and camera name lists, the
 * selected index in each, and whether each choice is enabled. The CommunityToolkit source
 * generator turns each [ObservableProperty] field into a property that raises change
 * notifications.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;

namespace LorviZa.Views.Windows
{
    public partial class ProjectorAutoFocusSuccessMessageViewModel : BasePageViewModel
    {

        [ObservableProperty]
        private int _selectedCameraIdx;

        [ObservableProperty]
        private int _selectedLayerIdx;

        [ObservableProperty]
        private ObservableCollection<string> _layerList = new ObservableCollection<string>();

        [ObservableProperty]
        private ObservableCollection<string> _cameraList = new ObservableCollection<string>();

        [ObservableProperty]
        private bool _stackEnable;

        [ObservableProperty]
        private bool _cameraEnable;

    }
}
