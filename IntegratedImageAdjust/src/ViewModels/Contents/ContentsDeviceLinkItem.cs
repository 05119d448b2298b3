/*
 * Holds one observable device-link row; the toolkit generates a change-notifying public property
 * for each field, whose strings start empty rather than null.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels.Contents;

public partial class ContentsDeviceLinkItem : ObservableRecipient
{
    [ObservableProperty]
    private string _pjLayoutID = string.Empty;

    [ObservableProperty]
    private string _projectionArea = string.Empty;

    [ObservableProperty]
    private int _index = default;

    [ObservableProperty]
    private string _linkedDeviceId = string.Empty;

    [ObservableProperty]
    private string _projectionAreaHV = string.Empty;
}
