/*
 * Adds to the projector layout page view model a device tree collection and a check of whether a
 * link item shares the first linked device's projector layout.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Numerics;
using System.Threading.Channels;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;
using static System.Net.Mime.MediaTypeNames;

namespace LorviZa.ViewModels;

/// <summary>
/// ContentAreaProjectorLayoutPageViewModel
/// </summary>
public partial class ContentAreaProjectorLayoutPageViewModel : BasePageViewModel
{
    /// <summary>
    /// Because the field is static, one collection is shared by every instance of this view model.
    /// </summary>
    [ObservableProperty]
    public static ObservableCollection<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> _deviceCollection = new ObservableCollection<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel>();

    private bool IsInFirstProjectorLayout(ContentsDeviceLinkItem y)
    {
        // The result is true when the item's PjLayoutID equals that of LinkedDeviceList[0], so the
        // list must hold at least one entry.
        return y.PjLayoutID.Equals(LinkedDeviceList[0].PjLayoutID);
    }
}
